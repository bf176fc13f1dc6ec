namespace Duodecad
{
    /// <summary>
    /// The values one bloom look is made of, read by BloomComponent, and the looks it can pick.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>Brightness (0 to 1) below which a pixel adds no bloom.</summary>
        public readonly float BloomThreshold;

        /// <summary>How far the bloom spreads; must not be zero.</summary>
        public readonly float BlurAmount;

        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity,
                             float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        /// <summary>BloomComponent starts with index 6.</summary>
        public static BloomSettings[] PresetSettings =
        {
            //                threshold  blur  bloom  base  bloomSat  baseSat
            new BloomSettings(0.25f,     4,    1.25f, 1,    1,        1),     // plain
            new BloomSettings(0,         3,    1,     1,    1,        1),     // soft
            new BloomSettings(0.5f,      8,    2,     1,    0,        1),     // grey glow
            new BloomSettings(0.25f,     4,    2,     1,    2,        0),     // vivid
            new BloomSettings(0,         2,    1,     0.1f, 1,        1),     // hazy
            new BloomSettings(0.5f,      2,    1,     1,    1,        1),     // faint
            new BloomSettings(0.6f,      3,    0.8f,  1,    1,        1),     // gentle
        };
    }
}
