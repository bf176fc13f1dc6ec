// HS_2DBrightness: pixel shader only; runs with SpriteBatch's vertex shader, so it reads
// SpriteBatch's varyings (vFrontColor, vTexCoord0). Multiplies colour by BrightnessPercent.
uniform sampler2D TextureSampler;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
    vec4 c = texture2D(TextureSampler, vTexCoord0.xy) * vFrontColor;
    gl_FragColor = vec4(c.rgb * BrightnessPercent, c.a);
}
