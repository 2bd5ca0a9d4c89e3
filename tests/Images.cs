using System;
using System.Collections.Generic;
using System.Linq;
using EffectHost;
using PaintDotNet;
using PaintDotNet.Effects;

namespace EffectTests
{
    /// <summary>
    /// Builds the small source images that the tests render.
    /// </summary>
    internal static class Images
    {
        public static readonly ColorBgra White = ColorBgra.FromBgr(255, 255, 255);
        public static readonly ColorBgra Red = ColorBgra.FromBgr(0, 0, 255);
        public static readonly ColorBgra Blue = ColorBgra.FromBgr(255, 0, 0);

        /// <summary>
        /// Renders source through the effect of TEffect's plug-in, as EffectHost does.
        /// </summary>
        public static Surface Render<TEffect>(Surface source, ColorBgra primary, params string[] settings)
            where TEffect : PropertyBasedEffect
        {
            return Host.Apply(Host.CreateEffect(typeof(TEffect).Assembly), source, primary, White, settings);
        }

        public static Surface Make(int width, int height, Func<int, int, ColorBgra> pixel)
        {
            Surface surface = new Surface(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    surface[x, y] = pixel(x, y);
                }
            }
            return surface;
        }

        public static Surface Filled(ColorBgra color)
        {
            return Make(200, 150, (x, y) => color);
        }

        public static Surface Grey(byte level)
        {
            return Filled(ColorBgra.FromBgr(level, level, level));
        }

        /// <summary>
        /// A 200x150 image whose left half is one colour and its right half another.
        /// </summary>
        public static Surface Halves(ColorBgra left, ColorBgra right)
        {
            return Make(200, 150, (x, y) => x < 100 ? left : right);
        }

        /// <summary>
        /// A 200x150 image, transparent above row 75 and opaque red from it down.
        /// </summary>
        public static Surface RedBottomHalf()
        {
            return Make(200, 150, (x, y) => y < 75 ? ColorBgra.Transparent : Red);
        }

        public static int Sum(ColorBgra pixel)
        {
            return pixel.B + pixel.G + pixel.R;
        }

        public static IEnumerable<ColorBgra> Pixels(Surface surface)
        {
            return from y in Enumerable.Range(0, surface.Height) from x in Enumerable.Range(0, surface.Width) select surface[x, y];
        }

        /// <summary>
        /// An opaque red disc of radius 50 in the middle of a transparent 200x150 image.
        /// </summary>
        public static Surface RedDisc()
        {
            return Make(200, 150, (x, y) => (x - 100) * (x - 100) + (y - 75) * (y - 75) < 2500 ? Red : ColorBgra.Transparent);
        }
    }
}
