// Sphere-mapped environment texture from the view-space normal, faded by gAlphaValue
// (premultiplied output, as SpriteBatch and BlendState.AlphaBlend expect).
uniform sampler2D gEnvSampler;
varying vec3 vViewNormal;
void main()
{
    vec3 n = normalize(vViewNormal);
    vec2 uv = vec2(n.x, -n.y) * 0.5 + 0.5;
    vec4 c = texture2D(gEnvSampler, uv);
    float a = gAlphaValue;
    gl_FragColor = vec4(c.rgb * (0.6 + 0.4 * max(n.z, 0.0)) * a, c.a * a);
}
