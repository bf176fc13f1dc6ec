// Plain stand-in for normal/relief/parallax mapping: the colour texture tiled gTileCount
// times, lit from the lamp. gReliefTexture is declared by the effect but not sampled.
uniform sampler2D gColorSampler;
varying vec4 vTexCoord0;
varying vec3 vWorldPos;
varying vec3 vNormal;
void main()
{
    vec3 n = normalize(vNormal);
    vec3 v = normalize(EyePosition.xyz - vWorldPos);
    vec3 l = normalize(gLamp0Pos - vWorldPos);
    if (dot(n, v) < 0.0) n = -n;
    float d = max(dot(n, l), 0.0);
    vec4 c = texture2D(gColorSampler, vTexCoord0.xy * gTileCount);
    gl_FragColor = vec4(c.rgb * (0.4 + 0.6 * d), c.a);
}
