// BloomCombine: bloom from sampler slot 0 (SpriteBatch's texture), the scene from slot 1
// (GraphicsDevice.Textures[1], set by the game). BaseSampler is bound to unit 1 by the layout
// qualifier and is left out of the effect's sampler table, so applying the effect does not
// overwrite Textures[1].
#extension GL_ARB_shading_language_420pack : require
uniform sampler2D BloomSampler;
layout(binding = 1) uniform sampler2D BaseSampler;
varying vec4 vTexCoord0;
vec4 AdjustSaturation(vec4 color, float saturation)
{
    float grey = dot(color.rgb, vec3(0.3, 0.59, 0.11));
    return mix(vec4(grey), color, saturation);
}
void main()
{
    vec4 bloom = texture2D(BloomSampler, vTexCoord0.xy);
    vec4 base = texture2D(BaseSampler, vTexCoord0.xy);
    bloom = AdjustSaturation(bloom, BloomSaturation) * BloomIntensity;
    base = AdjustSaturation(base, BaseSaturation) * BaseIntensity;
    base *= (1.0 - clamp(bloom, 0.0, 1.0));
    gl_FragColor = base + bloom;
}
