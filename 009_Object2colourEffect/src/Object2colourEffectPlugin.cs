/*
 * Recolours a layer as a Paint.NET effect, treating fully opaque, translucent and fully
 * transparent pixels separately. Each of the three groups gets its own colour source: the colour
 * wheel, primary, secondary, black, white, greys or the unchanged colour.
 * OnCreatePropertyCollection and OnCreateConfigUI build the dialog, and OnSetRenderInfo copies the
 * chosen token values into the Amount fields. OnRender then walks the requested rectangles and
 * calls Render, which reads the source surface and writes the destination pixel by pixel. Presets
 * replace the three per-group choices, and the reveal option forces every output alpha to 255.
 */
#region Using directives
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
#endregion


namespace Object2colourEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="Object2colour")]
    public class Object2colourEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Object2colour";
            }
        }

        /// <summary>
        /// Builds a new Bitmap from the embedded resource object2colour.png, looked up relative to
        /// this type in its assembly. Each read creates a fresh image, and a missing resource makes
        /// the Bitmap constructor throw.
        /// </summary>
        public static System.Drawing.Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(Object2colourEffectPlugin),
		  "object2colour.png");
	      }
	    }

        /// <summary>
        /// Registers the effect under StaticName in the Object submenu and marks it Configurable,
        /// so the host shows the dialog from OnCreateConfigUI before rendering.
        /// </summary>
        public Object2colourEffectPlugin()
        : base(StaticName, StaticIcon, "Object", EffectFlags.Configurable)
        { } 

        /// <summary>
        /// Keys that tie each property to its dialog control and to the token value read in
        /// OnSetRenderInfo, so the same key must be used in all three places.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
        }

        /// <summary>
        /// Colour wheel choice. OnSetRenderInfo rebuilds it from a 24-bit integer, so its alpha is
        /// always opaque and Render never reads its alpha.
        /// </summary>
        private ColorBgra Amount1 = ColorBgra.FromBgr(0, 0, 0);
        /// <summary>
        /// Render divides this by 100, so 40 becomes a 0.4 weight for the new colour.
        /// </summary>
        private double Amount2 = 100; // strength as a percentage, only used for opaque & translucent

        /// <summary>
        /// Opaque-pixel source. Render switches on the ordinal stored in Amount3, from 0 for the
        /// colour wheel to 6 for unchanged, so the member order must match both the case labels and
        /// the display names set in OnCreateConfigUI.
        /// </summary>
        public enum Amount3Options
        {
            Amount3Option1,
            Amount3Option2,
            Amount3Option3,
            Amount3Option4,
            Amount3Option5,
            Amount3Option6,
            Amount3Option7,
        }
        private byte Amount3;

        /// <summary>
        /// Translucent-pixel source with the same seven ordinals and meanings as Amount3Options;
        /// Render's second switch depends on this order.
        /// </summary>
        public enum Amount4Options
        {
            Amount4Option1,
            Amount4Option2,
            Amount4Option3,
            Amount4Option4,
            Amount4Option5,
            Amount4Option6,
            Amount4Option7,
        }
        private byte Amount4;

        /// <summary>
        /// Transparent-pixel source with its own order: 0 unchanged, 1 white, 2 colour wheel, 3
        /// black, 4 primary, 5 secondary. It has no grey option, and only colour is written, since
        /// alpha stays 0 unless Amount6 is set.
        /// </summary>
        public enum Amount5Options
        {
            Amount5Option1,
            Amount5Option2,
            Amount5Option3,
            Amount5Option4,
            Amount5Option5,
            Amount5Option6,
        }
        private byte Amount5;

        /// <summary>
        /// When true, Render sets every output alpha to 255, so transparent pixels show the colour
        /// written under them.
        /// </summary>
        private bool Amount6 = false;

        // presets
        public enum Amount7Options
        {
            /// <summary>
            /// Ordinal 0 means no preset; Render tests Amount7 against 1, 2 and 3, which are the
            /// next three members in order.
            /// </summary>
            Amount7Option1,
            Amount7Option2,
            Amount7Option3,
            Amount7Option4,
        }
        private byte Amount7;

        /// <summary>
        /// Defines the seven settings with their defaults and ranges. The colour default is the
        /// current primary colour forced opaque and packed into a 24-bit integer, and every choice
        /// list starts at its first member. So by default opaque and translucent pixels take the
        /// colour wheel at full mix, transparent pixels stay unchanged, and no preset applies.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new Int32Property(PropertyNames.Amount1, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0x000000, 0xffffff)); // Primary or Pick_Centre colour in Colour wheel
            props.Add(new DoubleProperty(PropertyNames.Amount2, 100, 0, 100)); // colour mix confined to 'opaque' & 'translucent' i.e. 0 < A <= 255

            props.Add(StaticListChoiceProperty.CreateForEnum<Amount3Options>(PropertyNames.Amount3, Amount3Options.Amount3Option1, false)); // 'object' opaque pixels
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, Amount4Options.Amount4Option1, false)); // 'edge' translucent pixels 0 < A < 255
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount5Options>(PropertyNames.Amount5, Amount5Options.Amount5Option1, false)); // un-'seen' transparent pixels A = 0

            props.Add(new BooleanProperty(PropertyNames.Amount6, false)); // reveal all opaque at A = 255
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount7Options>(PropertyNames.Amount7, Amount7Options.Amount7Option1, false)); // for clearing up artifacts pre- or post-render

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Relabels the default controls: the colour becomes a colour wheel, the mix slider gets
        /// fine steps, and each enum member gets a readable label. Labels are set per member, so
        /// they must agree with the ordinals Render switches on.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props); // Inherited from PropertyBasedEffect

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Colour wheel");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.ColorWheel);


            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Colour mix (for opaque & translucent only)");
            // Slider and up-down steps are in percentage points of the 0 to 100 range.
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "OPAQUE  (A = 255)  'object' colour source");
            PropertyControlInfo c3 = configUI.FindControlForPropertyName(PropertyNames.Amount3);
            c3.SetValueDisplayName(Amount3Options.Amount3Option1, "from Colour wheel");
            c3.SetValueDisplayName(Amount3Options.Amount3Option2, "Black");
            c3.SetValueDisplayName(Amount3Options.Amount3Option3, "Primary");
            c3.SetValueDisplayName(Amount3Options.Amount3Option4, "White");
            c3.SetValueDisplayName(Amount3Options.Amount3Option5, "Secondary Colour");
            c3.SetValueDisplayName(Amount3Options.Amount3Option6, "Greys from source");
            c3.SetValueDisplayName(Amount3Options.Amount3Option7, "unchanged");

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "TRANSLUCENT  (0 > A <255) 'edge' colour source");
            PropertyControlInfo amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "from Colour wheel");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "Black");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "Primary");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option4, "White");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option5, "Secondary Colour");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option6, "Greys from source");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option7, "unchanged");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "TRANSPARENT  (A = 0) 'clear' colour source (unseen)");
            PropertyControlInfo amount5Control = configUI.FindControlForPropertyName(PropertyNames.Amount5);
            amount5Control.SetValueDisplayName(Amount5Options.Amount5Option1, "unchanged");
            amount5Control.SetValueDisplayName(Amount5Options.Amount5Option2, "White");
            amount5Control.SetValueDisplayName(Amount5Options.Amount5Option3, "Color wheel");
            amount5Control.SetValueDisplayName(Amount5Options.Amount5Option4, "Black");
            amount5Control.SetValueDisplayName(Amount5Options.Amount5Option5, "Primary");
            amount5Control.SetValueDisplayName(Amount5Options.Amount5Option6, "Secondary");

            // With the display name blank, the description supplies the only text beside the
            // checkbox.
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "tick to reveal all at A = 255 (untick before render)");

            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "preset options (overrides colour sources)");
            PropertyControlInfo amount7Control = configUI.FindControlForPropertyName(PropertyNames.Amount7);
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option1, "none");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option2, "'clean clear' (transparent to white only)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option3, "'clear to colourwheel only' (useful pre-blur)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option4, "pre shadow or alpha-mask (black & clear white)");

            return configUI;
        } // end OnCreateConfigUI

        /// <summary>
        /// Runs before OnRender for each new set of settings and copies the token values into the
        /// fields Render reads. Choice values come back as boxed enum members, so each is unboxed
        /// as int and stored as its ordinal in a byte. The base call afterwards keeps the host's
        /// own render setup.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            this.Amount1 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value);
            this.Amount2 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount2)).Value;

            this.Amount3 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount3)).Value;
            this.Amount4 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount4)).Value;
            this.Amount5 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount5)).Value;
            this.Amount6 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount6)).Value;
            this.Amount7 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount7)).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        } // end OnSetRenderInfo

        /// <summary>
        /// Puts a fixed help text into the dialog's help content, then passes the properties on to
        /// the base class.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to effect UI dialog
            props[ControlInfoPropertyNames.WindowHelpContent].Value =
            "Object to colour                           Oct 2012 Example Author";
            base.OnCustomizeConfigUIWindowProperties(props);
        } // end OnCustomizeConfigUIWindowProperties

        /// <summary>
        /// Renders rois[startIndex] through rois[startIndex + length - 1] one at a time, returning
        /// at once when length is 0. Each output pixel depends only on the source pixel at the same
        /// place, so the rectangles need no particular order.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        } // end OnRender

        /// <summary>
        /// Handles one rectangle. For each pixel it picks a replacement colour by source alpha and
        /// blends it with the original for opaque and translucent pixels. Transparent pixels get
        /// colour only. The alpha can then be forced to 255, and the clamped result is written.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Primary and secondary are read from the environment once per rectangle, not from the
            // token.
            ColorBgra p = EnvironmentParameters.PrimaryColor;
            ColorBgra s = EnvironmentParameters.SecondaryColor;
            ColorBgra c1 = Amount1;

            ColorBgra px;
            int pxb, pxg, pxr, origR, origG, origB;
            int pxa, origA;
            int outr, outg, outb, outa;

            // Turns the percentage into a 0 to 1 weight, so 60 gives 0.6. A preset may set it to 1
            // inside the loop. Since Amount7 is the same for every pixel, it then stays 1 for the
            // rest of the rectangle.
            double colmix = this.Amount2 / 100; // opaque & translucent mode strength

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    px = src[x, y];

                    origB = px.B;
                    pxb = px.B;
                    outb = px.B;

                    origG = px.G;
                    pxg = px.G;
                    outg = px.G;

                    origR = px.R;
                    pxr = px.R;
                    outr = px.R;

                    origA = px.A;
                    pxa = px.A;
                    outa = px.A;

                    // Source alpha as a fraction, used to scale primary or secondary alpha; 128
                    // gives about 0.502.
                    double al = pxa / 255d; // translucent
                    int grey; // needs to be integer for per pixel calc

                    // Copies the choices into locals so a preset changes only this pixel's working
                    // values, and the fields keep the user's selection.
                    byte amt3 = Amount3;
                    byte amt4 = Amount4;
                    byte amt5 = Amount5;

                    // presets
                    if (Amount7 == 1)
                    {
                        // Preset 1 picks case 6 for visible pixels at full mix, which returns the
                        // original values, so they come out unchanged; only transparent pixels
                        // become white.
                        amt3 = 6;      // unchanged
                        amt4 = 6;      // unchanged
                        amt5 = 1;      // white
                        colmix = 1;  // all colour
                    }
                    if (Amount7 == 2)
                    {
                        amt3 = 6;      // unchanged
                        amt4 = 6;      // unchanged
                        amt5 = 2;      // colour wheel
                        colmix = 1;  // all colour
                    }
                    if (Amount7 == 3)
                    {
                        // Preset 3 turns every visible pixel black at its own alpha and gives
                        // transparent pixels a white colour.
                        amt3 = 1;      // black
                        amt4 = 1;      // black
                        amt5 = 1;      // white
                        colmix = 1;  // all colour
                    }

                    // Exactly one of the opaque, translucent and clear branches applies, chosen by
                    // the original alpha origA rather than by pxa.
                    if (origA == 255) // opaque
                    {
                        // Opaque branch. Here al is 1, so the primary and secondary cases take
                        // their colour's alpha directly, and the other cases leave pxa at 255.
                        switch (amt3)
                        {
                            case 0: // colour wheel
                                pxb = c1.B;
                                pxg = c1.G;
                                pxr = c1.R;
                                break;
                            case 1: // black
                                pxb = 0;
                                pxg = 0;
                                pxr = 0;
                                break;
                            case 2: // primary colour with alpha
                                pxb = p.B;
                                pxg = p.G;
                                pxr = p.R;
                                pxa = (int)(p.A * al + 0.5);
                                break;
                            case 3: // white
                                pxb = 255;
                                pxg = 255;
                                pxr = 255;
                                break;
                            case 4: // secondary colour with alpha
                                pxb = s.B;
                                pxg = s.G;
                                pxr = s.R;
                                pxa = (int)(s.A * al + 0.5);
                                break;
                            case 5: // grey
                                // Unweighted average of the three channels, truncated: 10, 20 and
                                // 31 give 61 / 3 = 20.33, stored as 20.
                                grey = (int)((pxb + pxg + pxr) / 3d);
                                pxr = grey;
                                pxg = grey;
                                pxb = grey;
                                break;
                            case 6: // unchanged
                                pxb = origB;
                                pxg = origG;
                                pxr = origR;
                                break;
                        }
                    }
                    // Translucent branch with the same cases as the opaque one. Here al is below
                    // 1, so the primary and secondary cases lower that colour's alpha in
                    // proportion to the source alpha.
                    if (origA > 0 && origA < 255) // trans
                    {
                        switch (amt4)
                        {
                            case 0: // colour wheel
                                pxb = c1.B;
                                pxg = c1.G;
                                pxr = c1.R;
                                break;
                            case 1: // black
                                pxb = 0;
                                pxg = 0;
                                pxr = 0;
                                break;
                            case 2: // primary colour with alpha
                                pxb = p.B;
                                pxg = p.G;
                                pxr = p.R;
                                // Rounds to nearest: primary alpha 255 with source alpha 128 gives
                                // 255 × 0.502 + 0.5 = 128.5, stored as 128.
                                pxa = (int)(p.A * al + 0.5);
                                break;
                            case 3: // white
                                pxb = 255;
                                pxg = 255;
                                pxr = 255;
                                break;
                            case 4: // secondary colour with alpha
                                pxb = s.B;
                                pxg = s.G;
                                pxr = s.R;
                                pxa = (int)(s.A * al + 0.5);
                                break;
                            case 5: // grey
                                grey = (int)((pxb + pxg + pxr) / 3d);
                                pxr = grey;
                                pxg = grey;
                                pxb = grey;
                                break;
                            case 6: // unchanged
                                pxb = origB;
                                pxg = origG;
                                pxr = origR;
                                break;
                        }
                    }

                    // colour mix e.g. 1=all colour, 0.5=50% colour 50% unchanged, 0=unchanged
                    double origMix = 1 - colmix;

                    // Linear blend of new and original values, truncated. With colmix 0.25, new
                    // 200 and old 100: 50 + 75 = 125. Alpha changes only for the primary and
                    // secondary choices, since the others leave pxa equal to origA.
                    if (origA > 0)
                    {
                        outb = (int)(colmix * pxb + origMix * origB);
                        outg = (int)(colmix * pxg + origMix * origG);
                        outr = (int)(colmix * pxr + origMix * origR);
                        // Alpha blends the same way. With pxa 128, origA 128 and mix 0.5, it gives
                        // 64 + 64 = 128.
                        outa = (int)(colmix * pxa + origMix * origA);
                    }

                    // Transparent pixels skip the blend, so the mix setting has no effect on them;
                    // only the colour channels are set, and outa keeps 0.
                    if (origA == 0) //clear
                    {
                        switch (amt5)
                        {
                            // For clear pixels pxg still holds the source green, so this case
                            // copies all three channels unchanged.
                            case 0: // unchanged
                                outb = origB;
                                outg = pxg;
                                outr = origR;
                                break;
                            case 1: // white
                                outb = 255;
                                outg = 255;
                                outr = 255;
                                break;
                            case 2: // colour wheel
                                outb = c1.B;
                                outg = c1.G;
                                outr = c1.R;
                                break;
                            case 3: // black
                                outb = 0;
                                outg = 0;
                                outr = 0;
                                break;
                            case 4: // primary colour
                                outb = p.B;
                                outg = p.G;
                                outr = p.R;
                                break;
                            case 5: // secondary colour
                                outb = s.B;
                                outg = s.G;
                                outr = s.R;
                                break;
                        }
                    }

                    // Applied after every branch, so translucent pixels also become fully opaque.
                    if (Amount6) // Reveal all is ticked
                    {
                        outa = 255;
                    }

                    // A blend of two 0 to 255 values with weights summing to 1 stays in range, so
                    // the clamps only guard the byte conversion.
                    px = ColorBgra.FromBgra(
                        Int32Util.ClampToByte(outb),
                        Int32Util.ClampToByte(outg),
                        Int32Util.ClampToByte(outr),
                        Int32Util.ClampToByte(outa));
                    dst[x, y] = px;
                } // end for
            } // end for
        } // end Render
    } // end class
} // end namespace
