// Stand-in of the host's plug-in API: a 32-bit pixel stored as B, G, R, A bytes in that order.
using System.Drawing;
using System.Runtime.InteropServices;

namespace PaintDotNet
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ColorBgra
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public static readonly ColorBgra Black = FromBgra(0, 0, 0, 255);
        public static readonly ColorBgra Transparent = FromBgra(0, 0, 0, 0);

        public static ColorBgra FromBgra(byte b, byte g, byte r, byte a)
        {
            ColorBgra color;
            color.B = b;
            color.G = g;
            color.R = r;
            color.A = a;
            return color;
        }

        public static ColorBgra FromBgr(byte b, byte g, byte r)
        {
            return FromBgra(b, g, r, 255);
        }

        public static ColorBgra FromColor(Color color)
        {
            return FromBgra(color.B, color.G, color.R, color.A);
        }

        public Color ToColor()
        {
            return Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// 0xRRGGBB, the alpha dropped.
        /// </summary>
        public static int ToOpaqueInt32(ColorBgra color)
        {
            // Alpha is ignored here whatever its value; Paint.NET's ToOpaqueInt32 throws
            // InvalidOperationException unless alpha is 255.
            return (color.R << 16) | (color.G << 8) | color.B;
        }

        public static ColorBgra FromOpaqueInt32(int color)
        {
            return FromBgr((byte)color, (byte)(color >> 8), (byte)(color >> 16));
        }

        public static bool operator ==(ColorBgra left, ColorBgra right)
        {
            return left.B == right.B && left.G == right.G && left.R == right.R && left.A == right.A;
        }

        public static bool operator !=(ColorBgra left, ColorBgra right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is ColorBgra && this == (ColorBgra)obj;
        }

        public override int GetHashCode()
        {
            return (A << 24) | ToOpaqueInt32(this);
        }
    }
}
