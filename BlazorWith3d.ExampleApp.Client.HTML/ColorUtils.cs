/*
 * Converts a System.Drawing color to a CSS rgb() value, dropping alpha, and blends two colors
 * linearly per channel.
 */
using System.Drawing;

namespace BlazorWith3d.ExampleApp.Client.HTML
{
    public static class ColorUtils
    {
        public static string ToCss(this Color c)
        {
            return $"rgb({c.R}, {c.G}, {c.B});";
        }

        /// <summary>
        /// A mix of 0 gives zeroColor and 1 gives oneColor; channels are truncated, so 60 and 180
        /// at 0.5 give 120.
        /// </summary>
        public static Color Lerp(Color zeroColor, Color oneColor, float mix)
        {
            float mix1 = 1.0f - mix;

            float r = zeroColor.R * mix1 + oneColor.R * mix;
            float g = zeroColor.G * mix1 + oneColor.G * mix;
            float b = zeroColor.B * mix1 + oneColor.B * mix;

            return Color.FromArgb(
                    (int)((zeroColor.A * mix1) + (oneColor.A * mix)),
                    (int)r,
                    (int)g,
                    (int)b
            );
        }

    }
}
