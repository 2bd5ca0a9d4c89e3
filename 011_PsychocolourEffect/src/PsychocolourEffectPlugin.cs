using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using PaintDotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PsychocolourEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="Psychocolour")]
    public class PsychocolourEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Psychocolour";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(PsychocolourEffectPlugin), "Psychocolour 16x16.png");
            }
        }

        public enum PropertyNames
        {
            Amount1,
        }

        /// <summary>
        /// Cached from the token in OnSetRenderInfo so Render reads a plain field; 8 matches the
        /// property default.
        /// </summary>
        double Amount1 = 8;

        public PsychocolourEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Upper bound 15.99 keeps the whole part within 0..15, so a switch case always
            // matches; the fraction is the phase shift.
            props.Add(new DoubleProperty(PropertyNames.Amount1, 8, 0, 15.99));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI (props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "phase shift");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            return configUI;
        }

        /// <summary>
        /// Runs before rendering whenever settings change, so Amount1 is current for every OnRender
        /// call.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) 
        {
            Amount1 = (double)newToken.GetProperty<DoubleProperty>(PropertyNames.Amount1).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to Effect Window
            props[ControlInfoPropertyNames.WindowHelpContent].Value = "Psychocolour             July 2011               Tessa Lindqvist";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Rectangles from startIndex to startIndex+length-1 are rendered; each is independent, so
        /// calls may run in parallel.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render (DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render (Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra color;
            int r, g, b, a;

            // Whole part picks the algorithm and the fraction is the shift, e.g. 8.25 gives case 8
            // with mod 0.25.
            int whichAlg = (int) Amount1;
            double softenSplit = (double) (Amount1 - whichAlg); 
            double mod = softenSplit;
            // One full turn; ratios in 0..1 times this map a channel onto a whole sine period.
            double phase = Math.PI * 2;
            // A third of a turn, so multiples 1, 2 and 3 offset the three channels evenly.
            double nudge = Math.PI * 2 / 3;

			for (int y = rect.Top; y < rect.Bottom; y++) {
                for (int x = rect.Left; x < rect.Right; x++) {
		            color = src [x, y];

		            b = (int) color.B;
		            g = (int) color.G;
		            r = (int) color.R;
		            a = (int) color.A;

				    // Pure black takes its alpha as grey level, so opaque black becomes white
				    // before the transparency step.
				    if (b == 0 && g == 0 && r == 0) {
					    r = g = b  = a;
				    }
				    // Darkens by the transparency: alpha 200 subtracts 55 from each channel, which
				    // can go negative; results are clamped only at the end.
				    if (a < 255) {
					    int diff = 255 - a;
					    b -= diff;
					    g -= diff;
					    r -= diff;
				    }

			        double sum = b + g + r;
			        // Mean brightness in 0..1 for in-range channels: sum 765 gives 1.
			        double sunshine = sum / 765;

			        double ratioB = b/255.0;
			        double shiftb = ratioB * phase;
			        double ratioG = g / 255.0;
			        double shiftg = ratioG * phase;
			        double ratioR = r / 255.0;
			        double shiftr = ratioR * phase;


			        // Later cases reuse locals declared in earlier ones; C# scopes them to the
			        // whole switch, so each case assigns before use.
			        switch (whichAlg) {

				        default: // identity
					        break;

					    case 0:
						    b = 128 + (int) (128 * (Math.Sin (shiftb + nudge * 1 * mod)));
						    g = 128 + (int) (128 * (Math.Sin (shiftg + nudge * 2 * mod)));
						    r = 128 + (int) (128 * (Math.Sin (shiftr + nudge * 3 * mod)));
						    break;

				        case 1:
					        double phase1 = 1 * nudge * mod;
					        double phase2 = 2 * nudge * mod;
					        double phase3 = 3 * nudge * mod;
					        b = 128 + (int) (128 * (Math.Sin ((sunshine + phase1) * phase)));
					        g = 128 + (int) (128 * (Math.Sin ((sunshine + phase2) * phase)));
					        r = 128 + (int) (128 * (Math.Sin ((sunshine + phase3) * phase)));
					        break;

				        case 2:
					        // The +1 keeps the divisor nonzero when the other two channels are
					        // both 0.
					        phase1 = (((b + 255 * mod)/(g+r+1)) * phase);
					        phase2 = (((g + 255 * mod)/(r+b+1)) * phase);
					        phase3 = (((r + 255 * mod)/(b+g+1)) * phase);
					        b = 128 - (int) (128 * (Math.Sin(phase1)));
					        g = 128 - (int) (128 * (Math.Sin(phase2)));
					        r = 128 - (int) (128 * (Math.Sin(phase3)));
					        break;

				        case 3:
					        ratioG = (g + r) / 510.0;
					        shiftg = ratioG * phase;
					        ratioR = (r + b) / 510.0;
					        shiftr = ratioR * phase;
					        ratioB = (b + g) / 510.0;
					        shiftb = ratioB * phase;
					        // Ratios above each use the channel values before any are changed,
					        // since all three are computed first.
					        b += (int) (b * (Math.Cos(shiftg + phase * mod)));
					        g += (int) (g * (Math.Cos(shiftr + phase * mod)));
					        r += (int) (r * (Math.Cos(shiftb + phase * mod)));
					        break;

				        case 4:
					        // Average of the three channels; each shift is mod times the channel's
					        // distance from it.
					        double fullPhase = sum / 3;
					        double splt1 = fullPhase - b;
					        shiftb = mod * splt1;
					        double splt2 = fullPhase - g;
					        shiftg = mod * splt2;
					        double splt3 = fullPhase - r;
					        shiftr = mod * splt3;
					        b = (int) ((double)b + (double)fullPhase * (Math.Sin(shiftb)));
					        g = (int) ((double)g + (double)fullPhase * (Math.Sin(shiftg)));
					        r = (int) ((double)r + (double)fullPhase * (Math.Sin(shiftr)));
					        break;

				        case 5:
					        // The +0.01 avoids dividing by zero when mod is 0; small mod gives
					        // very large phases.
					        phase1 = phase * ratioB/(mod + .01);
					        phase2 = phase * ratioG/(mod + .01);
					        phase3 = phase * ratioR/(mod + .01);
					        b += (int) (b * (Math.Cos(phase1) - Math.Sin(phase1)));
					        g += (int) (g * (Math.Cos(phase2) - Math.Sin(phase2)));
					        r += (int) (r * (Math.Cos(phase3) - Math.Sin(phase3)));
					        break;
			 
				        case 6:
					        // These tests run in order on already changed values, so a later
					        // branch sees earlier results, not the source pixel.
					        if (b >= g && b >= r) {
						        int top = (int) sum - b;
						        g = (int) (mod * top);
						        r = top - g;
					        }
					        if (b + g >= r) {
						        r = (int) (mod * r);
					        }
					        if (g >= r && g > b) {
						        int top = (int) sum - g;
						        r = (int) (mod * top);
						        b = top - r;
					        }
					        if (g + r >= b) {
						        b = (int) (mod * b);
					        }
					        if (r > b && r > g) {
						        int top = (int) sum - r;
						        b = (int) (mod * top);
						        g = top - b;
					        }
					        if (r + b >= g) {
						        g = (int) (mod * g);
					        }
					        break;
			 
				        case 7:
					        // Sin here can be 0 (ratio 0, 0.5 or 1), making the division infinite
					        // or NaN before the int cast; r is updated first and then feeds g, and
					        // g feeds b.
					        r = (int) ((b + g) * (mod / Math.Sin(ratioR * phase)) + (1 - mod) * r);
					        g = (int) ((r + b) * (mod / Math.Sin(ratioG * phase)) + (1 - mod) * g);
					        b = (int) ((g + r) * (mod / Math.Sin(ratioB * phase)) + (1 - mod) * b);

					        break;

				        case 8:
					        // Unlike case 7, b is updated first and its new value feeds g, then r.
					        b = (int) ((g + r) * (mod / Math.Sin((ratioR + ratioG) * phase * 2)) + (1 - mod) * b);
					        g = (int) ((r + b) * (mod / Math.Sin((ratioR + ratioB) * phase * 2)) + (1 - mod) * g);
					        r = (int) ((b + g) * (mod / Math.Sin((ratioB + ratioG) * phase * 2)) + (1 - mod) * r);
					        break;
			 
				        case 9:
					        b += (int) (b * Math.Sin(shiftb + phase * 1 * mod));
					        g += (int) (g * Math.Sin(shiftg + phase * 2 * mod));
					        r += (int) (r * Math.Sin(shiftr + phase * 3 * mod));
					        break;

				        case 10:
					        b -= (int) (b * Math.Sin(shiftb + phase * (1 + ratioB) * mod));
					        g -= (int) (g * Math.Sin(shiftg + phase * (2 + ratioG) * mod));
					        r -= (int) (r * Math.Sin(shiftr + phase * (3 + ratioR)  * mod));
					        break;

				        case 11:
					        b = (int) (sum/3) -  (int) (sum * System.Math.Sin(shiftb + 1 * phase * ratioB * mod));
					        g = (int) (sum/3) -  (int) (sum * System.Math.Sin(shiftg + 2 * phase * ratioG * mod));
					        r = (int) (sum/3) -  (int) (sum * System.Math.Sin(shiftr + 3 * phase * ratioR * mod));
					        break;

				        case 12:
					        b += (int) ((double)b * Math.Sin(shiftb * (mod + ratioB)));
					        g += (int) ((double)g * Math.Sin(shiftg * (mod + ratioG)));
					        r += (int) ((double)r * Math.Sin(shiftr * (mod + ratioR)));
					        break;

				        case 13:
					        // Each channel adds a sine-scaled share of another; r uses the already
					        // updated b.
					        b += (int) ((double)g * Math.Sin(shiftb * (mod + ratioB)));
					        g += (int) ((double)r * Math.Sin(shiftg * (mod + ratioG)));
					        r += (int) ((double)b * Math.Sin(shiftr * (mod + ratioR)));
					        break;

				        case 14:
					        // Same rotation reversed: g uses the updated b, and r the updated g.
					        b += (int) ((double)r * Math.Sin(shiftb * (mod + ratioB)));
					        g += (int) ((double)b * Math.Sin(shiftg * (mod + ratioG)));
					        r += (int) ((double)g * Math.Sin(shiftr * (mod + ratioR)));
					        break;

				        case 15:
					        b += (int) ((double)b * Math.Sin(shiftb * (mod + ratioG)));
					        g += (int) ((double)g * Math.Sin(shiftg * (mod + ratioR)));
					        r += (int) ((double)r * Math.Sin(shiftr * (mod + ratioB)));
					        break;
                    }

                    // Clamping brings every channel, including negative or overflowing ones, into
                    // 0..255 before writing.
                    color = ColorBgra.FromBgra(Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r), Int32Util.ClampToByte(a));
			        dst [x, y] = color;

                }
            }
        }
    }
}
