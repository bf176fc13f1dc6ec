// Textured, lit from the lamp (the camera position), with a metallic highlight.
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
    float s = pow(max(dot(n, normalize(l + v)), 0.0), 32.0);
    vec4 c = texture2D(gColorSampler, vTexCoord0.xy);
    gl_FragColor = vec4(c.rgb * (0.35 + 0.65 * d) + c.rgb * s * 0.5, c.a);
}
