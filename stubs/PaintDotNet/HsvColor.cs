// Stand-in of the host's plug-in API: a colour as hue 0..360, saturation 0..100 and value 0..100.
using System;
using System.Drawing;

namespace PaintDotNet
{
    public struct HsvColor
    {
        public int Hue;
        public int Saturation;
        public int Value;

        public HsvColor(int hue, int saturation, int value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }

        public static HsvColor FromColor(Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));
            double delta = max - min;
            double hue = 0;
            if (delta > 0)
            {
                if (max == color.R)
                {
                    hue = 60 * ((color.G - color.B) / delta);
                }
                else if (max == color.G)
                {
                    hue = 60 * ((color.B - color.R) / delta + 2);
                }
                else
                {
                    hue = 60 * ((color.R - color.G) / delta + 4);
                }
                if (hue < 0)
                {
                    hue += 360;
                }
            }
            int saturation = max == 0 ? 0 : (int)Math.Round(100 * delta / max);
            return new HsvColor((int)Math.Round(hue), saturation, (int)Math.Round(100.0 * max / 255));
        }

        public Color ToColor()
        {
            double v = Value / 100.0;
            double chroma = v * Saturation / 100.0;
            double sector = (Hue % 360) / 60.0;
            double x = chroma * (1 - Math.Abs(sector % 2 - 1));
            double r = 0, g = 0, b = 0;
            switch ((int)sector)
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            double m = v - chroma;
            return Color.FromArgb(ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        private static int ToByte(double channel)
        {
            return (int)Math.Round(channel * 255);
        }
    }
}
