// Stand-in of the host's plug-in API: the host's Gaussian blur, which effects run inside their own
// render. It blurs all four channels of the source into the destination within each rectangle,
// reading the source around it.
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    public sealed class GaussianBlurEffect : PropertyBasedEffect
    {
        private double[] kernel = { 1 };

        public GaussianBlurEffect()
            : base("Gaussian Blur", null, SubmenuNames.Blurs, EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
            Radius,
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new List<Property> { new Int32Property(PropertyNames.Radius, 2, 0, 200) });
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Weights for offsets -radius .. radius, with the radius at three standard deviations.
            int radius = newToken.GetProperty<Int32Property>(PropertyNames.Radius).Value;
            double sigma = Math.Max(radius / 3.0, 0.5);
            kernel = new double[2 * radius + 1];
            for (int i = -radius; i <= radius; i++)
            {
                kernel[i + radius] = Math.Exp(-i * i / (2 * sigma * sigma));
            }
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Blur(DstArgs.Surface, SrcArgs.Surface, Rectangle.Intersect(rois[i], SrcArgs.Surface.Bounds));
            }
        }

        /// <summary>
        /// Blurs along rows into a buffer that reaches radius rows above and below rect, then down
        /// the columns of that buffer. Samples past the image's edge are left out and the weights
        /// of the rest scaled up to match.
        /// </summary>
        private void Blur(Surface dst, Surface src, Rectangle rect)
        {
            int radius = kernel.Length / 2;
            int top = Math.Max(rect.Top - radius, 0);
            int bottom = Math.Min(rect.Bottom + radius, src.Height);
            double[,,] rows = new double[bottom - top, rect.Width, 4];
            for (int y = top; y < bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    double weight = 0;
                    for (int k = Math.Max(-radius, -x); k <= radius && x + k < src.Width; k++)
                    {
                        ColorBgra pixel = src[x + k, y];
                        double w = kernel[k + radius];
                        rows[y - top, x - rect.Left, 0] += w * pixel.B;
                        rows[y - top, x - rect.Left, 1] += w * pixel.G;
                        rows[y - top, x - rect.Left, 2] += w * pixel.R;
                        rows[y - top, x - rect.Left, 3] += w * pixel.A;
                        weight += w;
                    }
                    for (int c = 0; c < 4; c++)
                    {
                        rows[y - top, x - rect.Left, c] /= weight;
                    }
                }
            }
            double[] sum = new double[4];
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    Array.Clear(sum, 0, 4);
                    double weight = 0;
                    for (int k = Math.Max(-radius, top - y); k <= radius && y + k < bottom; k++)
                    {
                        double w = kernel[k + radius];
                        for (int c = 0; c < 4; c++)
                        {
                            sum[c] += w * rows[y + k - top, x - rect.Left, c];
                        }
                        weight += w;
                    }
                    dst[x, y] = ColorBgra.FromBgra(ToByte(sum[0] / weight), ToByte(sum[1] / weight), ToByte(sum[2] / weight), ToByte(sum[3] / weight));
                }
            }
        }

        private static byte ToByte(double channel)
        {
            return Int32Util.ClampToByte((int)Math.Round(channel));
        }
    }
}
