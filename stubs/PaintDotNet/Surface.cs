// Stand-in of the host's plug-in API: a width x height grid of pixels. The pixels are pinned, so
// CreateAliasedBitmap hands out a Bitmap that shares them.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PaintDotNet
{
    public sealed class Surface : IDisposable
    {
        private readonly ColorBgra[] pixels;
        private GCHandle pin;

        public Surface(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new ColorBgra[width * height];
            pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public Rectangle Bounds
        {
            get { return new Rectangle(0, 0, Width, Height); }
        }

        public ColorBgra this[int x, int y]
        {
            get
            {
                CheckBounds(x, y);
                return pixels[y * Width + x];
            }
            set
            {
                CheckBounds(x, y);
                pixels[y * Width + x] = value;
            }
        }

        /// <summary>
        /// Reads outside the array still throw IndexOutOfRangeException here, unlike the host,
        /// which reads through a pointer with no check.
        /// </summary>
        public ColorBgra GetPointUnchecked(int x, int y)
        {
            return pixels[y * Width + x];
        }

        public void Clear(ColorBgra color)
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
        }

        /// <summary>
        /// Copies the rectangles rois[startIndex .. startIndex + length - 1] of source to the same
        /// place here.
        /// </summary>
        public void CopySurface(Surface source, Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                CopySurface(source, rois[i].Location, rois[i]);
            }
        }

        /// <summary>
        /// Copies sourceRoi of source so that its top left lands on dstOffset, clipped to both
        /// surfaces.
        /// </summary>
        public void CopySurface(Surface source, Point dstOffset, Rectangle sourceRoi)
        {
            Rectangle from = Rectangle.Intersect(sourceRoi, source.Bounds);
            for (int y = from.Top; y < from.Bottom; y++)
            {
                int dy = y - sourceRoi.Top + dstOffset.Y;
                for (int x = from.Left; x < from.Right; x++)
                {
                    int dx = x - sourceRoi.Left + dstOffset.X;
                    if (dx >= 0 && dy >= 0 && dx < Width && dy < Height)
                    {
                        pixels[dy * Width + dx] = source.pixels[y * source.Width + x];
                    }
                }
            }
        }

        public Bitmap CreateAliasedBitmap()
        {
            return new Bitmap(Width, Height, Width * 4, PixelFormat.Format32bppArgb, pin.AddrOfPinnedObject());
        }

        /// <summary>
        /// Only unpins the managed array, so the indexer keeps working afterwards, unlike the
        /// host's surface, which frees its pixel memory.
        /// </summary>
        public void Dispose()
        {
            if (pin.IsAllocated)
            {
                pin.Free();
            }
        }

        private void CheckBounds(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                throw new ArgumentOutOfRangeException("x, y", "(" + x + ", " + y + ") is outside the " + Width + "x" + Height + " surface");
            }
        }
    }
}
