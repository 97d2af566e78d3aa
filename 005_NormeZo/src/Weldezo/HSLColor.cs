/*
 * Converts colours between System.Drawing.Color and hue, saturation and luminosity fractions: the
 * cast from Color takes the framework's own hue (divided by 360), saturation and brightness, and
 * the cast back rebuilds red, green and blue from two bounds p and q, each clamped and rounded to
 * 0..255.
 */
using System;
using System.Drawing;

namespace Weldezo
{
    /// <summary>
    /// A colour as hue, saturation and luminosity, each on a 0..1 scale, convertible to and from
    /// System.Drawing.Color. Used to step along a hue gradient.
    /// </summary>
    public class HSLColor
    {
        public double Hue { get; set; }
        public double Saturation { get; set; }
        public double Luminosity { get; set; }

        public static explicit operator HSLColor(Color color)
        {
            var hsl = new HSLColor();
            hsl.Hue = color.GetHue() / 360.0;
            hsl.Saturation = color.GetSaturation();
            hsl.Luminosity = color.GetBrightness();
            return hsl;
        }

        public static explicit operator Color(HSLColor hsl)
        {
            double r = hsl.Luminosity, g = hsl.Luminosity, b = hsl.Luminosity;
            // Zero saturation gives grey: every channel keeps the luminosity, so L = 0.5 yields
            // 128, 128, 128.
            if (hsl.Saturation > 0)
            {
                double q = hsl.Luminosity < 0.5 ? hsl.Luminosity * (1 + hsl.Saturation) : hsl.Luminosity + hsl.Saturation - hsl.Luminosity * hsl.Saturation;
                double p = 2 * hsl.Luminosity - q;
                r = hueToRgb(p, q, hsl.Hue + 1.0 / 3);
                g = hueToRgb(p, q, hsl.Hue);
                b = hueToRgb(p, q, hsl.Hue - 1.0 / 3);
            }
            return Color.FromArgb(toByte(r), toByte(g), toByte(b));
        }

        private static double hueToRgb(double p, double q, double t)
        {
            // Wraps t once, so hue + 1/3 above 1 or hue - 1/3 below 0 lands back on the wheel.
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }

        private static int toByte(double value)
        {
            return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
        }
    }
}
