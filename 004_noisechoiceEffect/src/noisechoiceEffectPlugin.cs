/*
 * Adds a configurable Noise effect that replaces a random share of pixels with noise of a chosen
 * colour kind, blends it with the source by a slider, and can mask it by the source alpha. The
 * property collection and dialog define six settings. OnSetRenderInfo copies them into fields
 * before rendering. OnRender then seeds a per-thread generator from the instance seed, the Reseed
 * value and the first rectangle of the batch, and Render walks each pixel. Render draws from that
 * generator in a fixed order per pixel, so the pattern depends on the seed, the rectangles handed
 * to each call and the settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace noisechoiceEffect 
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="noisechoice")]
    public class noisechoiceEffectPlugin 
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get { return "noisechoice"; }
        }

        public static System.Drawing.Image StaticIcon
        {
            // Loads the embedded image resource Noisechoice.png scoped to this type's namespace,
            // building a new Bitmap on each read.
            get { return new Bitmap(typeof(noisechoiceEffectPlugin), "Noisechoice.png"); }
        }

        public noisechoiceEffectPlugin() 
            : base(StaticName, StaticIcon, SubmenuNames.Noise, EffectFlags.Configurable)
        {
            // Truncates the current tick count to int. The value stays fixed for the life of this
            // instance and is mixed into every render seed, so the same Reseed value gives a
            // different pattern in a new instance.
            this.instanceSeed = (int)DateTime.Now.Ticks;
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6
        }

        /// <summary>
        /// Order matters: the chosen member is cast to its position in OnSetRenderInfo and matched
        /// against cases 0 to 5 in Render, so reordering these members changes which colour mode
        /// runs.
        /// </summary>
        public enum Amount2Options
        {
            Amount2Option1,
            Amount2Option2,
            Amount2Option3,
            Amount2Option4,
            Amount2Option5,
            Amount2Option6
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Amount1 is the noise threshold, Amount2 the colour mode, Amount3 the blend weight of
            // the source, Amount4 and Amount5 the alpha masks, and Amount6 the Reseed counter.
            props.Add(new Int32Property(PropertyNames.Amount1, 128, 0, 255));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount2Options>(PropertyNames.Amount2, Amount2Options.Amount2Option1, false));
            props.Add(new DoubleProperty(PropertyNames.Amount3, 0.0, 0.0, 1.0));
            props.Add(new BooleanProperty(PropertyNames.Amount4, true));
            props.Add(new BooleanProperty(PropertyNames.Amount5, true));
            props.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 255));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Starts from the default control for each property, then relabels and retunes them.
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "probability (spacing)");

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "colour of noise");
            PropertyControlInfo Amount2Control = configUI.FindControlForPropertyName(PropertyNames.Amount2);
            // Labels follow the enum order, so Amount2Option1 here is case 0 in Render.
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option1, "random coloured opaque");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option2, "random primary to secondary");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option3, "random greys, opaque");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option4, "primary color only");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option5, "secondary color only");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option6, "random transparency only");

            // The padded label puts the noise colour words over the left end (0, pure noise) and
            // the source colour words over the right end (1, pure source).
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "noise colour            blend                 source colour");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            // Blanks the display name, so the description carries the text for this checkbox.
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "noise on object only");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "keep edge translucency (for text)");

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "");
            // An increment button raises the integer on each press, so every click gives a new
            // randomSeed and therefore a new noise pattern.
            configUI.SetPropertyControlType(PropertyNames.Amount6, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.ButtonText, "Reseed");

            return configUI;
        }

        /// <summary>
        /// ThreadStatic gives each rendering thread its own generator. OnRender replaces it at the
        /// start of every call, so batches rendered at the same time on different threads do not
        /// share one Random.
        /// </summary>
        [ThreadStatic]
        private static System.Random RandomNumber;

        private int randomSeed;
        private int instanceSeed;

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            this.Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            // The list choice is converted to its position 0 to 5, which Render's switch uses.
            this.Amount2 = (byte)((int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value);
            this.Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            this.Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
            this.Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            this.Amount6 = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;

            // The Reseed value becomes part of the seed built in GetRandomNumberGenerator.
            this.randomSeed = this.Amount6;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title. This is
            // only for cosmetic purposes.
            props[ControlInfoPropertyNames.WindowTitle].Value = "Noise choice                               March 2012 Sample Maker";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        private int Amount1 = 128; //[0,255] probability (larger number gives noisier image)
        private byte Amount2 = 0; // Amount2 {Amount2Option1, Amount2Option2, Amount2Option3, Amount2Option4, Amount2Option5, Amount2Option6} // noise colour
        private double Amount3 = 0; // noise blend [0.0,1.0] noise colour                   noise blend              source colour
        private bool Amount4 = true; //noise on object only
        private bool Amount5 = true; //keep edge translucency
        /// <summary>
        /// Mirrors the Reseed counter, which OnSetRenderInfo also copies to randomSeed.
        /// </summary>
        private byte Amount6 = 0; //[0,255] random seed

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch returns before rois[startIndex] is read, since that index may lie
            // past the array.
            if (length == 0) return;
            // One generator, seeded from the first rectangle, serves every rectangle in this
            // batch, so the noise in later rectangles depends on how many values earlier ones
            // consumed.
            RandomNumber = GetRandomNumberGenerator(rois, startIndex);
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        System.Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex)
        {
            Rectangle rect = rois[startIndex];
            // Shifting places the terms in different bits before XOR. For example, Reseed 1 and a
            // first rectangle at X 2, Y 5 give 65536, 512 and 5, which combine to 66053 and are
            // then XOR-ed with instanceSeed.
            return new Random(this.instanceSeed ^ (this.randomSeed << 16) ^ (rect.X << 8) ^ rect.Y);
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra px = new ColorBgra();
            // Primary and secondary colours are read once per rectangle and used by modes 1, 3 and
            // 4.
            ColorBgra c1 = this.EnvironmentParameters.PrimaryColor;
            ColorBgra c2 = this.EnvironmentParameters.SecondaryColor;

            double amount3 = this.Amount3;
            // amount3 weights the source channel and inverse3 the noise. For example, blue 200,
            // noise 100 and amount3 0.25 give 200*0.25 + 100*0.75 = 125.
            double inverse3 = 1.0 - amount3;

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // The four channels start as the source pixel's values, and every branch below
                    // blends into these.
                    px = src[x, y];
                    int blue = RandomNumber.Next(256);
                    blue = px.B;
                    int green = RandomNumber.Next(256);
                    green = px.G;
                    int red = RandomNumber.Next(256);
                    red = px.R;
                    int alpha = RandomNumber.Next(256);
                    alpha = px.A;

                    for (int index = 0; index < RandomNumber.Next(10); ++index)
                    {
                        // throwaway
                    }

                    //if more than probability then leave px unchanged
                    if (RandomNumber.Next(256) > Amount1)
                    {
                        // These pixels keep their source colour, because blue, green, red and alpha
                        // still hold the source channels.
                        px = src[x, y];
                    }
                    else
                    {
                        // Reached when the draw of 0 to 255 is at most Amount1. So Amount1 128
                        // noises 129 of 256 pixels on average, 255 noises every pixel, and 0 still
                        // noises about one pixel in 256.
                        switch (Amount2)
                        {
                            case 0:
                                {
                                    // Each channel gets its own draw, so the noise is coloured,
                                    // and alpha is forced opaque whatever amount3 is.
                                    blue = (int)(blue * amount3 + RandomNumber.Next(256) * inverse3);
                                    green = (int)(green * amount3 + RandomNumber.Next(256) * inverse3);
                                    red = (int)(red * amount3 + RandomNumber.Next(256) * inverse3);
                                    alpha = 255;
                                    break;
                                }
                            case 1:
                                {
                                    // randpara lies in 0 to 255/256 and weights the primary colour
                                    // against the secondary. For example, primary blue 255,
                                    // secondary blue 0, randpara 0.75 and amount3 0 give 191.
                                    // Alpha is blended the same way.
                                    double randpara = RandomNumber.Next(256) / 256.0;
                                    double randparainv = 1.0 - randpara;
                                    blue = (int)(blue * amount3 + (randpara * c1.B + randparainv * c2.B) * inverse3);
                                    green = (int)(green * amount3 + (randpara * c1.G + randparainv * c2.G) * inverse3);
                                    red = (int)(red * amount3 + (randpara * c1.R + randparainv * c2.R) * inverse3);
                                    alpha = (int)(alpha * amount3 + (randpara * c1.A + randparainv * c2.A) * inverse3);
                                }
                                break;
                            case 2:
                                {

                                    // One draw feeds all three colour channels, so the noise is a
                                    // neutral grey, and alpha is set opaque.
                                    int grey = RandomNumber.Next(256);
                                    blue = (int)(blue * amount3 + grey * inverse3);
                                    green = (int)(green * amount3 + grey * inverse3);
                                    red = (int)(red * amount3 + grey * inverse3);
                                    alpha = 255;
                                }
                                break;
                            case 3:
                                {
                                    double rndp = RandomNumber.Next(256) / 256.0;
                                    double rndpinv = 1.0 - rndp;
                                    // With amount3 0 the channels become the primary colour; with
                                    // 1 they stay the source.
                                    blue = (int)(blue * amount3 + (rndp * c1.B + rndpinv * c1.B) * inverse3);
                                    green = (int)(green * amount3 + (rndp * c1.G + rndpinv * c1.G) * inverse3);
                                    red = (int)(red * amount3 + (rndp * c1.R + rndpinv * c1.R) * inverse3);
                                    alpha = (int)(alpha * amount3 + (rndp * c1.A + rndpinv * c1.A) * inverse3);
                                }
                                break;
                            case 4:
                                {
                                    double rndp = RandomNumber.Next(256) / 256.0;
                                    double rndpinv = 1.0 - rndp;
                                    // With amount3 0 the channels become the secondary colour;
                                    // with 1 they stay the source.
                                    blue = (int)(blue * amount3 + (rndp * c2.B + rndpinv * c2.B) * inverse3);
                                    green = (int)(green * amount3 + (rndp * c2.G + rndpinv * c2.G) * inverse3);
                                    red = (int)(red * amount3 + (rndp * c2.R + rndpinv * c2.R) * inverse3);
                                    alpha = (int)(alpha * amount3 + (rndp * c2.A + rndpinv * c2.A) * inverse3);
                                }
                                break;
                            case 5:
                                {
                                    // Only alpha is blended with a random value, while the colour
                                    // channels keep the source values.
                                    int noiseAlpha = RandomNumber.Next(256);
                                    alpha = (int)(alpha * amount3 + noiseAlpha * inverse3);
                                }
                                break;
                            default:
                                break;
                        }

                        //exclude transparent pixels
                        if ((Amount4) && src[x, y].A == 0)
                        {
                            // With Amount4 on, fully transparent source pixels stay fully
                            // transparent after noise, so noise lands only on drawn content.
                            alpha = 0;
                        }

                        //don't allow pixel to exceed source pixel transparency
                        //so that noise falling on translucent colours will be translucent
                        if ((Amount4) && (Amount5) && (
                            src[x, y].A > 0) && (src[x, y].A < 255))
                        {

                            // Applies only when Amount4 and Amount5 are both on and the source is
                            // partly transparent. For example, at source alpha 128 a noise alpha
                            // of 100 becomes 100*128/255, about 50, and 255 is capped to 128, so
                            // noise there is never more opaque than the source.
                            if (alpha < src[x, y].A)
                            {
                                alpha = (int)(alpha * (src[x, y].A / 255.0));
                            }
                            else
                            {
                                alpha = src[x, y].A;
                            }
                        }
                    }

                    // Clamps each channel to 0 to 255 before writing, since blended or random
                    // values are formed as plain ints.
                    px = ColorBgra.FromBgra(Int32Util.ClampToByte(blue), Int32Util.ClampToByte(green), Int32Util.ClampToByte(red), Int32Util.ClampToByte(alpha));
                    dst[x, y] = px;
                }
            }
        }
    }
}
