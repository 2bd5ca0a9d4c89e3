/*
 * Implements a Paint.NET colour effect that rewrites every pixel with one of sixteen channel
 * formulas. A single slider value picks the formula and tunes it. OnCreatePropertyCollection
 * defines the slider, and OnCreateConfigUI labels it and sets its step sizes. OnSetRenderInfo
 * copies the chosen value into the Amount1 field before rendering starts. OnRender then passes
 * each rectangle to Render, which reads from the source surface and writes to the destination. The
 * integer part of Amount1 selects the formula, and the fractional part acts as a phase or blend
 * amount within it.
 */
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
                // Builds a new Bitmap from the embedded resource on each call.
                return new Bitmap(typeof(PsychocolourEffectPlugin), "Psychocolour 16x16.png");
            }
        }

        public enum PropertyNames
        {
            Amount1,
        }

        /// <summary>
        /// This is shared state for every Render call. It is overwritten by OnSetRenderInfo, so
        /// this default of 8 only matches the property default.
        /// </summary>
        double Amount1 = 8;

        public PsychocolourEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // The range 0 to 15.99 keeps the integer part within 0 to 15. For example, 15.99
            // selects case 15 with a fraction of 0.99.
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

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) 
        {
            // This must run before rendering, because Render reads only the field, not the token.
            Amount1 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount1).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to Effect Window
            props[ControlInfoPropertyNames.WindowHelpContent].Value = "Psychocolour             July 2011               Tessa Lindqvist";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // All rectangles write into the same destination surface, one rectangle per call.
                Render (DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render (Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra color;
            int r, g, b, a;

            int whichAlg = (int) Amount1;
            // For example, 3.25 gives whichAlg 3 and mod 0.25.
            double mod = Amount1 - whichAlg;
            double fullTurn = Math.PI * 2;
            // A third of a turn (120°) spaces the channels' phases apart.
            double nudge = fullTurn / 3;

			for (int y = rect.Top; y < rect.Bottom; y++) {
                for (int x = rect.Left; x < rect.Right; x++) {
		            color = src [x, y];

		            b = color.B;
		            g = color.G;
		            r = color.R;
		            a = color.A;

				    // Pure black takes the alpha value on every channel. Opaque black therefore
				    // becomes white, while fully transparent black stays 0.
				    if (b == 0 && g == 0 && r == 0) {
					    r = g = b  = a;
				    }
				    // The colour is darkened by its missing opacity. For example, a = 200
				    // subtracts 55 from each channel. Values can go negative here; clamping
				    // happens only at the end.
				    if (a < 255) {
					    int diff = 255 - a;
					    b -= diff;
					    g -= diff;
					    r -= diff;
				    }

			        double sum = b + g + r;
			        // 765 is 3 × 255, so brightness is 0 to 1 for in-range channels.
			        double brightness = sum / 765;

			        double ratioB = b/255.0;
			        // Each channel is mapped onto an angle in a full turn. For example, 128
			        // becomes about 3.15 radians.
			        double shiftb = ratioB * fullTurn;
			        double ratioG = g / 255.0;
			        double shiftg = ratioG * fullTurn;
			        double ratioR = r / 255.0;
			        double shiftr = ratioR * fullTurn;


			        switch (whichAlg) {

				        default: // identity
					        break;

					    case 0:
						    // Each channel becomes a sine wave centred on 128 that swings to about
						    // 0 or 256. Its phase is offset by one, two or three thirds of a turn,
						    // scaled by mod.
						    b = 128 + (int) (128 * (Math.Sin (shiftb + nudge * 1 * mod)));
						    g = 128 + (int) (128 * (Math.Sin (shiftg + nudge * 2 * mod)));
						    r = 128 + (int) (128 * (Math.Sin (shiftr + nudge * 3 * mod)));
						    break;

				        case 1:
					        double phase1 = 1 * nudge * mod;
					        double phase2 = 2 * nudge * mod;
					        double phase3 = 3 * nudge * mod;
					        // All three channels come from the same brightness, so a grey ramp
					        // turns into repeating colour bands.
					        b = 128 + (int) (128 * (Math.Sin ((brightness + phase1) * fullTurn)));
					        g = 128 + (int) (128 * (Math.Sin ((brightness + phase2) * fullTurn)));
					        r = 128 + (int) (128 * (Math.Sin ((brightness + phase3) * fullTurn)));
					        break;

				        case 2:
					        // The +1 keeps the divisors from reaching zero when the other two
					        // channels are 0.
					        phase1 = (((b + 255 * mod)/(g+r+1)) * fullTurn);
					        phase2 = (((g + 255 * mod)/(r+b+1)) * fullTurn);
					        phase3 = (((r + 255 * mod)/(b+g+1)) * fullTurn);
					        b = 128 - (int) (128 * (Math.Sin(phase1)));
					        g = 128 - (int) (128 * (Math.Sin(phase2)));
					        r = 128 - (int) (128 * (Math.Sin(phase3)));
					        break;

				        case 3:
					        // The ratios are recomputed from channel pairs. Each cosine factor
					        // lies between −1 and 1, so every channel ends up between 0 and double
					        // its value.
					        ratioG = (g + r) / 510.0;
					        shiftg = ratioG * fullTurn;
					        ratioR = (r + b) / 510.0;
					        shiftr = ratioR * fullTurn;
					        ratioB = (b + g) / 510.0;
					        shiftb = ratioB * fullTurn;
					        b += (int) (b * (Math.Cos(shiftg + fullTurn * mod)));
					        g += (int) (g * (Math.Cos(shiftr + fullTurn * mod)));
					        r += (int) (r * (Math.Cos(shiftb + fullTurn * mod)));
					        break;

				        case 4:
					        // Each channel's distance from the grey average, times mod, becomes a
					        // sine angle. At mod 0 every sine is 0 and the pixel is unchanged.
					        double average = sum / 3;
					        double offsetB = average - b;
					        shiftb = mod * offsetB;
					        double offsetG = average - g;
					        shiftg = mod * offsetG;
					        double offsetR = average - r;
					        shiftr = mod * offsetR;
					        b = (int) (b + average * (Math.Sin(shiftb)));
					        g = (int) (g + average * (Math.Sin(shiftg)));
					        r = (int) (r + average * (Math.Sin(shiftr)));
					        break;

				        case 5:
					        // The +.01 keeps the divisor above zero. At mod 0, the angle is 100
					        // full turns times the ratio.
					        phase1 = fullTurn * ratioB/(mod + .01);
					        phase2 = fullTurn * ratioG/(mod + .01);
					        phase3 = fullTurn * ratioR/(mod + .01);
					        b += (int) (b * (Math.Cos(phase1) - Math.Sin(phase1)));
					        g += (int) (g * (Math.Cos(phase2) - Math.Sin(phase2)));
					        r += (int) (r * (Math.Cos(phase3) - Math.Sin(phase3)));
					        break;
			 
				        case 6:
					        // The six tests run in order, and each one sees the channels already
					        // changed by earlier tests. For example, b=200, g=50, r=50 and mod 0.5
					        // give g=50 and r=50, then r=25, then g=25, ending at 200, 25, 25.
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
					        // This is order dependent: g uses the new r, and b uses the new r and
					        // g. The (1 - mod) term keeps a share of each original channel.
					        r = (int) ((b + g) * (mod / Math.Sin(ratioR * fullTurn)) + (1 - mod) * r);
					        g = (int) ((r + b) * (mod / Math.Sin(ratioG * fullTurn)) + (1 - mod) * g);
					        b = (int) ((g + r) * (mod / Math.Sin(ratioB * fullTurn)) + (1 - mod) * b);

					        break;

				        case 8:
					        // This case updates b first, so g and r see the updated channels.
					        b = (int) ((g + r) * (mod / Math.Sin((ratioR + ratioG) * fullTurn * 2)) + (1 - mod) * b);
					        g = (int) ((r + b) * (mod / Math.Sin((ratioR + ratioB) * fullTurn * 2)) + (1 - mod) * g);
					        r = (int) ((b + g) * (mod / Math.Sin((ratioB + ratioG) * fullTurn * 2)) + (1 - mod) * r);
					        break;
			 
				        case 9:
					        // Each channel is scaled by 1 plus a sine, so it ends between 0 and
					        // double its value. The three phases advance one, two and three full
					        // turns as mod goes from 0 to 1.
					        b += (int) (b * Math.Sin(shiftb + fullTurn * 1 * mod));
					        g += (int) (g * Math.Sin(shiftg + fullTurn * 2 * mod));
					        r += (int) (r * Math.Sin(shiftr + fullTurn * 3 * mod));
					        break;

				        case 10:
					        b -= (int) (b * Math.Sin(shiftb + fullTurn * (1 + ratioB) * mod));
					        g -= (int) (g * Math.Sin(shiftg + fullTurn * (2 + ratioG) * mod));
					        r -= (int) (r * Math.Sin(shiftr + fullTurn * (3 + ratioR)  * mod));
					        break;

				        case 11:
					        // Each channel is the average minus the full sum times a sine, so
					        // results range far outside 0 to 255 before clamping.
					        b = (int) (sum/3) -  (int) (sum * System.Math.Sin(shiftb + 1 * fullTurn * ratioB * mod));
					        g = (int) (sum/3) -  (int) (sum * System.Math.Sin(shiftg + 2 * fullTurn * ratioG * mod));
					        r = (int) (sum/3) -  (int) (sum * System.Math.Sin(shiftr + 3 * fullTurn * ratioR * mod));
					        break;

				        case 12:
					        // At mod 0, the angle is shift × ratio, which is at most one full turn
					        // for in-range channels.
					        b += (int) (b * Math.Sin(shiftb * (mod + ratioB)));
					        g += (int) (g * Math.Sin(shiftg * (mod + ratioG)));
					        r += (int) (r * Math.Sin(shiftr * (mod + ratioR)));
					        break;

				        case 13:
					        // Each channel adds a neighbour's value, and r uses the b just
					        // updated.
					        b += (int) (g * Math.Sin(shiftb * (mod + ratioB)));
					        g += (int) (r * Math.Sin(shiftg * (mod + ratioG)));
					        r += (int) (b * Math.Sin(shiftr * (mod + ratioR)));
					        break;

				        case 14:
					        // Here g uses the new b and r uses the new g, while b uses the
					        // original r.
					        b += (int) (r * Math.Sin(shiftb * (mod + ratioB)));
					        g += (int) (b * Math.Sin(shiftg * (mod + ratioG)));
					        r += (int) (g * Math.Sin(shiftr * (mod + ratioR)));
					        break;

				        case 15:
					        // The cases differ only in which channel's ratio sets the frequency.
					        b += (int) (b * Math.Sin(shiftb * (mod + ratioG)));
					        g += (int) (g * Math.Sin(shiftg * (mod + ratioR)));
					        r += (int) (r * Math.Sin(shiftr * (mod + ratioB)));
					        break;
                    }

                    // Clamping to 0 to 255 absorbs the negative and oversized values produced by
                    // the subtraction step and every formula.
                    color = ColorBgra.FromBgra(Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r), Int32Util.ClampToByte(a));
			        dst [x, y] = color;

                }
            }
        }
    }
}
