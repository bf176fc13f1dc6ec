// GaussianBlur: SAMPLE_COUNT taps at SampleOffsets, weighted by SampleWeights.
uniform sampler2D TextureSampler;
varying vec4 vTexCoord0;
void main()
{
    vec4 c = vec4(0.0);
    for (int i = 0; i < SAMPLE_COUNT; i++)
        c += texture2D(TextureSampler, vTexCoord0.xy + SampleOffsets(i)) * SampleWeights(i);
    gl_FragColor = c;
}
