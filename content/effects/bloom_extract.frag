// BloomExtract: keeps what is brighter than BloomThreshold.
uniform sampler2D TextureSampler;
varying vec4 vTexCoord0;
void main()
{
    vec4 c = texture2D(TextureSampler, vTexCoord0.xy);
    gl_FragColor = clamp((c - BloomThreshold) / (1.0 - BloomThreshold), 0.0, 1.0);
}
