using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace contourJune2011v2Effect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "contourJune2011v2")]
    
    // VERSION contourJune2011v2

    // Blurs the image, then splits the brightness range between the dark and light thresholds
    // into contours and gaps, each filled according to its chosen mode.

    public class contourJune2011v2EffectPlugin
        : PropertyBasedEffect
    {
        public static string StaticName
		{
			get
			{
				return "Contour";
			}
		}

		public static Image StaticIcon
		{
			get
            {
                return new Bitmap(typeof(contourJune2011v2EffectPlugin), "contour v2.png");
			}
		}

		// --Once per click on icon
        public contourJune2011v2EffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Artistic, EffectFlags.Configurable)
        {
        }

		// On dialogue setup
        public enum PropertyNames
        {
           Amount1, // amount of blur
           Amount2, // number of contours
           Amount3, // contour/gap ratio
           Amount4, // light threshold limit
           Amount5, // dark threshold limit
           Amount6, // gap colour
           Amount7, // gap render
           Amount8, // contour cour
           Amount9, // contour render
        }

        int Amount1 = 10; // amount of blur);
        int Amount2 = 10; // number of contours
        double Amount3 = 0.5; // contour/gap ratio
        int Amount4 = 255 + 765; // light threshold limit
        int Amount5 = 255;       // dark threshold limit
        ColorBgra Amount6 = ColorBgra.FromBgr(0, 0, 0); // gap colour
        byte Amount7; // gap render
        ColorBgra Amount8 = ColorBgra.FromBgr(255, 255, 255); // contour cour
        byte Amount9; // contour render

        public enum Amount7Options
            {
                Amount7Option1,
                Amount7Option2,
                Amount7Option3,
                Amount7Option4,
                Amount7Option5,
                Amount7Option6,
                Amount7Option7,
                Amount7Option8,
                Amount7Option9,
                Amount7Option10,
                Amount7Option11,
                Amount7Option12,
                Amount7Option13,
                Amount7Option14,
                Amount7Option15,
                Amount7Option16,
            }

        public enum Amount9Options
            {
                Amount9Option1,
                Amount9Option2,
                Amount9Option3,
                Amount9Option4,
                Amount9Option5,
                Amount9Option6,
                Amount9Option7,
                Amount9Option8,
                Amount9Option9,
                Amount9Option10,
                Amount9Option11,
                Amount9Option12,
                Amount9Option13,
                Amount9Option14,
                Amount9Option15,
                Amount9Option16,
            }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new Int32Property(PropertyNames.Amount1, 10, 0, 100));
            props.Add(new Int32Property(PropertyNames.Amount2, 10, 1, 50));
            props.Add(new DoubleProperty(PropertyNames.Amount3, 0.5, 0.01, 1.0));
            props.Add(new Int32Property(PropertyNames.Amount4, 255+765, 0, 1024));
            props.Add(new Int32Property(PropertyNames.Amount5, 255, 0, 1024));
            props.Add(new Int32Property(PropertyNames.Amount6, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount7Options>(PropertyNames.Amount7, Amount7Options.Amount7Option1, false));
            
            props.Add(new Int32Property(PropertyNames.Amount8, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount9Options>(PropertyNames.Amount9, Amount9Options.Amount9Option1, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "smoothness (blur radius)");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "number of contours n");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "contour/gap ratio");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "light threshold (gap above)");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "dark threshold (gap below)");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "gap colour");
            configUI.SetPropertyControlType(PropertyNames.Amount6, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "gap properties");
            PropertyControlInfo Amount7Control = configUI.FindControlForPropertyName(PropertyNames.Amount7);

            
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option1, "0.background");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option2, "1.transparent");
            
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option3, "2.solid colour");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option4, "3.shaded across gap");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option5, "4.shaded along gap");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option6, "5.shade both ways");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option7, "6.both ways from source(speckled)");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option8, "7.blur");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option9, "8.inverted source");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option10, "9.inverted blur");
            
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option11, "10.two colour");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option12, "11.colour/src");
            
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option13, "12.rainbow");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option14, "13.rainbow bands");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option15, "14.rainbow worms");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option16, "15.colour/opposite");

            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "contour colour");
            configUI.SetPropertyControlType(PropertyNames.Amount8, PropertyControlType.ColorWheel);

            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "contour properties");
            PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(PropertyNames.Amount9);

            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option1, "0.rainbow worms");

            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option2, "1.background");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option3, "2.transparent");

            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option4, "3.solid colour");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option5, "4.shaded across contour");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option6, "5.shaded along contour");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option7, "6.shade both ways");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option8, "7.both ways from source(speckled)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option9, "8.blur");
            
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option10, "9.inverted source");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option11, "10.inverted blur");
            
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option12, "11.two colour");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option13, "12.colour/src");
            
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option14, "13.rainbow");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option15, "14.rainbow bands");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option16, "15.colour/opposite");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
            Amount6 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value);
            Amount7 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount7)).Value;
            Amount8 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value);
            Amount9 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount9)).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowHelpContent].Value = @"Contour          Sample Author       June 2011";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

		// New render function
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
                for (int i = startIndex; i < startIndex + length; ++i)
                {
                    Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
                }
        }

        // Contour function

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            GaussianBlurEffect blurEffect = new GaussianBlurEffect(); // blurs the source into dst within a rectangle
            PropertyCollection blurProperties = blurEffect.CreatePropertyCollection();
            PropertyBasedEffectConfigToken blurToken = new PropertyBasedEffectConfigToken(blurProperties);
            blurToken.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1); // Radius

            blurEffect.SetRenderInfo(blurToken, new RenderArgs(dst), new RenderArgs(src));

            // The blur writes straight into dst, so every later dst read in this rectangle sees
            // blurred pixels, not the source.
            blurEffect.Render(new Rectangle[1] { rect }, 0, 1); // Render changes dst, the surface 

            // Main program.

            double pi = Math.PI; // irrational number (ratio of the circumference 
                                                // of a circle to its diameter) and the base and 
                                                // half-period of the basic sinusoidal functions 
                                                // sin and cos.

    // Define  modified variables(with damping and necessary calibration)

            int contours = Amount2; // Number of contours.
            int lightLimit = Amount4; // light threshold limit. Level transition from desaturation to colour contast enhancement
            int darkLimit = Amount5; //  dark threshold limit. Level transition from colour contast enhancement to lightening

            // Zero or negative when the light threshold is at or below the dark one, since the two
            // sliders are independent.
            int levelRange = lightLimit - darkLimit; // width of the range between light and dark threshold limits
            // Integer division, so the remainder is dropped: with defaults (1020 - 255) / 10 = 76,
            // and bands cover 760 of the 765 levels. If levelRange is smaller than the contour count, period is
            // 0.
            int period = levelRange / contours; // wavelength of a contour period (light - dark threshold limit)/number of contours
            // Truncated toward zero: with period = 76 and ratio 0.5, contourWidth = 38, so the first 38 levels of
            // each period are the dark band and the rest the light band.
            int contourWidth = (int)(period * Amount3); // contour amsplitude that sets the Amount3 = ratio of contour to gap       

            // Alter the image surface data pixel by pixel
            for (int r = rect.Top; r < rect.Bottom; r++)
            {
                for (int c = rect.Left; c < rect.Right; c++) 
                {

                    // Measure the input data (of dst, the blurred image) at this particular pixel

                    ColorBgra dstPixel = dst[c, r]; // for convolving by pixels;3 colour channels, 
                                             // 4*8 bit integers representing single pixels
                    int B = dstPixel.B; // B = blue value 0 to 255
                    int G = dstPixel.G; // G = green value 0 to 255
                    int R = dstPixel.R; // R = red value 0 to 255
                    int A = dstPixel.A; // A = alpha value (usually 255, but  0 for some gap choices)
                    ColorBgra blurPixel = dstPixel; // kept, since dst and dstPixel are rewritten on every pass below

                    // Alpha is summed with the colour channels, so an opaque pixel ranges 255 to
                    // 1020 and a transparent black pixel is 0; the thresholds are measured on this
                    // 0 to 1024 scale.
                    int F = (B + G + R + A); // F = value of pixel in the blurred image 
                                             // as a 1024 level white to black scale 
                    int W = (src[c, r].B + src[c, r].G + src[c, r].R + src[c, r].A); 
                     // W = value of this pixel in the source image

    // Define thresholds and values

                    for (int i = 0; i < contours +1; i++) 
                    {


    // Define boarders of the light extreme and dark extreme and contour transitions top to bottom 
    // Blur affects the transitions smoothly creating natural looking contours

                        int a = period * i + darkLimit; // place of highest value of dark contour i
                        int b = a + contourWidth; // place of lowest value of contour i
                        int e = a + period; // place of highest value of the light contour i
                        // Extreme darks and lights are represented by linear transitions



                        double Y = (double)(F - darkLimit) / (lightLimit - darkLimit); // variation on a white shading scale between
                        // Fixed scale for the source: an opaque black pixel (W = 255) gives 0 and
                        // opaque white (W = 1020) gives 1, whatever the threshold settings.
                        double U = (W - 255) / 765.0;  // equivalent shading equation for the source image

                        // Scales shaded modes past full strength; products over 255 are clamped
                        // when the pixel is written.
                        double enhancement = 1.5; // value above 1 offers enhancement of extreme colours


                        int BC = Amount6.B;
                        int GC = Amount6.G;
                        int RC = Amount6.R;
                        int AC = Amount6.A;
                        
                        int BS = Amount8.B;
                        int GS = Amount8.G;
                        int RS = Amount8.R;
                        int AS = Amount8.A;


                        // Every pixel darker than the dark threshold is treated as one dark band
                        // from 0 to darkLimit, so it always falls into the gap branch below.
                        if (F <= darkLimit) 
                        { // within the pure darks 

                            a = 0;
                            b = darkLimit;
                        } // define start and end of transition
                        
                        // Pixels at or above the light threshold become one band from lightLimit to 1024; e
                        // is not reset, so the light branch only applies if F also lies below this
                        // pass's e.
                        if (F >= lightLimit) 
                        { // within the pure lights
                            a = lightLimit;
                            b = 1024;
                        } // define start and end of transition, 255*3=765.


   // variation on a light shading equation down the present contour, 0 to 1.
   // The rainbow modes use three sine wave functions for the colours red green and blue 
   // spaced 120 degrees apart in phase.

                        double X = (double)(F - a) / (b - a);

   // sinusoidal function that transforms a linear variable X ranging from 0 to 1 
   // onto a sinusoidal variable "ultra dark " 0 to pi  

                        double Q = System.Math.Sin(X * pi);

   // define inverse variables with equivilent functions  
                        double R0 = 1.0 - Q;
                        // Same fraction using the unblurred source value, so it can fall outside 0
                        // to 1 and the sine goes negative, giving the speckled look.
                        double S = (double)(W - a) / (b - a);      // applied to the source image          
                        double T = System.Math.Sin(S * pi);



  // repeat for the light extreme

                       double  C = (double)(F - b) / (e - b);
                       double  Q1 = System.Math.Sin(C * pi);
                       double  R1 = 1.0 - Q1;
                       double  S1 = (double)(W - b) / (e - b);
                       double  T1 = System.Math.Sin(S1 * pi);
 

                        // Both ranges include F == b, so a pixel exactly on that border is first
                        // given a gap mode and then overwritten by the contour mode.
                        if (F >= a && F <= b) // within the darks
                        {

                            // Case numbers follow the enum order, which matches the "0." to "15."
                            // prefixes of the gap list; reordering either breaks the mapping.
                            switch (Amount7) 
                            {
                                case 0:
                                {
                                B = src[c, r].B;
                                G = src[c, r].G;
                                R = src[c, r].R;
                                A = src[c, r].A;
                                break;
                                }

                                case 1:
                                {
                                A = 0;
                                break;
                                }

                                case 2:
                                {
                                B = BC;
                                G = GC;
                                R = RC;
                                A = AC;
                                break;
                                }

                                case 3:
                                {
                                // B C according to sin function of local linear rate of change of darks  

                                B = (int)(BC * Q);
                                G = (int)(GC * Q);
                                R = (int)(RC * Q);
                                A = AC;
                                break;
                                }

                                case 4:
                                {
                                // B C according to linear rate of change of the darks
                                B = (int)(BC * Y);
                                G = (int)(GC * Y);
                                R = (int)(RC * Y);
                                A = AC;
                                break;
                                }

                                case 5:
                                {
                                // B C according to amplified linear rate of change of darks times  
                                // the sin function of the darks
                                B = (int)((BC * Y) * Q * enhancement);
                                G = (int)((GC * Y) * Q * enhancement);
                                R = (int)((RC * Y) * Q * enhancement);
                                A = AC;
                                break;
                                }

                                case 6:
                                {
                                // Use U and T for the source image. 
                                B = (int)((BC * U) * T * enhancement);
                                G = (int)((GC * U) * T * enhancement);
                                R = (int)((RC * U) * T * enhancement);
                                A = AC;
                                break;
                                }

                                
                                case 7:
                                {
                                B = dst[c, r].B;
                                G = dst[c, r].G;
                                R = dst[c, r].R;
                                A = dst[c, r].A;
                                break;                                
                                }

                                case 8:
                                {
                                B = 255 - src[c, r].B;
                                G = 255 - src[c, r].G;
                                R = 255 - src[c, r].R;
                                A = src[c, r].A;
                                break;                        
                                }

                                case 9:
                                {
                                // Inverts the blurred pixel itself, so pixels beyond either
                                // threshold, which come here on every pass, end up inverted once.
                                B = 255 - blurPixel.B;
                                G = 255 - blurPixel.G;
                                R = 255 - blurPixel.R;
                                break;
                                }

                                case 10:
                                {
                                B = (int)(BC * Q + BS * R0);
                                G = (int)(GC * Q + GS * R0);
                                R = (int)(RC * Q + RS * R0);
                                A = AC;
                                break;
                                }
                                
                                
                                case 11:
                                {
                                B = (int)(BC * Q + src[c, r].B * R0);
                                G = (int)(GC * Q + src[c, r].G * R0);
                                R = (int)(RC * Q + src[c, r].R * R0);
                                A = AC;
                                break;                       
                                }   
                                     

                                case 12:
                                {
                                // Measured from the dark threshold over one dark band width, so
                                // the colour cycles once per band width across the whole range
                                // rather than restarting in each band.
                                double Y1 = (double)(F - darkLimit) / (b - a); // variation on a white shading scale between  
                                // The quarter-turn offset makes the blue channel start at its
                                // peak; the three channels are then shifted by 240 and 120
                                // degrees.
                                double phase = 2.0 * pi * Y1 + pi / 2; // gives phases of 0, 120 & 240 degrees
                                double phase1 = phase;
                                double phase2 = phase + 4 * pi / 3;
                                double phase3 = phase + 2 * pi / 3;
                                // sin function! 
                                B = (int)(BC * System.Math.Sin(phase1)) + BC;
                                G = (int)(GC * System.Math.Sin(phase2)) + GC;
                                R = (int)(RC * System.Math.Sin(phase3)) + RC;
                                break;
                                }



                                case 13:
                                {
                                // One full colour cycle across the whole threshold range, without
                                // the offset used in case 12.
                                double phase = 2.0 * pi * Y; // gives phases of 0, 120 & 240 degrees
                                double phase1 = phase;
                                double phase2 = phase + 4 * pi / 3;
                                double phase3 = phase + 2 * pi / 3;
                                B = (int)(BC * System.Math.Sin(phase1)) + BC;
                                G = (int)(GC * System.Math.Sin(phase2)) + GC;
                                R = (int)(RC * System.Math.Sin(phase3)) + RC;
                                break;
                                }

                                case 14:
                                {
                                double phase = 2.0 * pi * Y; // gives phases of 0, 120 & 240 degrees
                                // Red takes the unshifted phase here, unlike cases 12 and 13 where
                                // blue does, and the Q factor fades the colour to 0 at band edges.
                                double phase3 = phase;
                                double phase1 = phase + 4 * pi / 3;
                                double phase2 = phase + 2 * pi / 3;
                                B = (int)((BC * System.Math.Sin(phase1) + BC) * Q);
                                G = (int)((GC * System.Math.Sin(phase2) + GC) * Q);
                                R = (int)((RC * System.Math.Sin(phase3) + RC) * Q);
                                break;
                                }

                                case 15:
                                {
                                // fades to the opposite colour across defined range apart from threshold
                                B = (int)(BC * Q + (255 - BC) * R0);
                                G = (int)(GC * Q + (255 - GC) * R0);
                                R = (int)(RC * Q + (255 - RC) * R0);
                                A = AC;
                                break;
                                }
                        
                            }                        

                        }
                        
                        

                        if (F >= b && F < e) // within the lights
                        {

                            // Contour list is shifted by one against the gap list: rainbow worms
                            // is 0 here, so the same option number means a different mode in each
                            // list.
                            switch (Amount9)
                            {                           
                                case 0:
                                {
                                // Colour cycle follows Y, the overall position, while Q1 fades it
                                // to zero at the edges of each light band.
                                double phase = 2.0 * pi * Y;
                                double phase1 = phase;
                                double phase2 = phase + 4 * pi / 3;
                                double phase3 = phase + 2 * pi / 3;
                                B = (int)((BS * System.Math.Sin(phase1) + BS) * Q1);
                                G = (int)((GS * System.Math.Sin(phase2) + GS) * Q1);
                                R = (int)((RS * System.Math.Sin(phase3) + RS) * Q1);
                                break;
                                }

                                case 1:
                                {
                                B = src[c, r].B;
                                G = src[c, r].G;
                                R = src[c, r].R;
                                A = src[c, r].A;
                                break;
                                }

                                
                                case 2:
                                {
                                A = 0;
                                break;
                                }

                            
                                case 3:
                                {
                                B = BS;
                                G = GS;
                                R = RS;
                                A = AS;
                                break;
                                }

                                case 4:
                                {
                                // BSS according to sin function of the lights;
                                B = (int)(BS * Q1);
                                G = (int)(GS * Q1);
                                R = (int)(RS * Q1);
                                A = AS;
                                break;
                                }

                                case 5:
                                {
                                // BSS according to linear rate of change of lights;
                                B = (int)(BS * Y);
                                G = (int)(GS * Y);
                                R = (int)(RS * Y);
                                A = AS;
                                break;
                                }

                                case 6:
                                {
                                // BSS according to linear rate of change of lights;
                                B = (int)((BS * Y) * Q1 * enhancement);
                                G = (int)((GS * Y) * Q1 * enhancement);
                                R = (int)((RS * Y) * Q1 * enhancement);
                                A = AS;
                                break;
                                }

                               case 7:
                                {
                                // use U and T1 for the source image.
                                B = (int)((BS * U) * T1 * enhancement);
                                G = (int)((GS * U) * T1 * enhancement);
                                R = (int)((RS * U) * T1 * enhancement);
                                A = AS;
                                break;
                                }

                                case 8:
                                {
                                B = dst[c, r].B;
                                G = dst[c, r].G;
                                R = dst[c, r].R;
                                A = dst[c, r].A;
                                break;
                                }


                                case 9:
                                {
                                B = 255 - src[c, r].B;
                                G = 255 - src[c, r].G;
                                R = 255 - src[c, r].R;
                                A = src[c, r].A;
                                break;
                                }

                                case 10:
                                {
                                B = 255 - dst[c, r].B;
                                G = 255 - dst[c, r].G;
                                R = 255 - dst[c, r].R;
                                A = dst[c, r].A;
                                break;
                                }


                                case 11:
                                {
                                // Blends contour colour at the band middle into the gap colour at
                                // the edges.
                                B = (int)(BS * Q1 + BC * R1);
                                G = (int)(GS * Q1 + GC * R1);
                                R = (int)(RS * Q1 + RC * R1);
                                A = AS;
                                break;
                                }

                                case 12:
                                {
                                B = (int)(BS * Q1 + src[c, r].B * R1);
                                G = (int)(GS * Q1 + src[c, r].G * R1);
                                R = (int)(RS * Q1 + src[c, r].R * R1);
                                A = AS;
                                break;
                                }
                                


                                case 13:
                                {
                                // Measured from the dark threshold but scaled by the light band
                                // width, so the colour cycles e - b levels at a time.
                                double Y1 = (double)(F - darkLimit) / (e - b); // nearly pure white
                                double phase = 2.0 * pi * Y1 + pi / 2; // gives phases of 0, 120 & 240 degrees
                                double phase1 = phase;
                                double phase2 = phase + 4 * pi / 3;
                                double phase3 = phase + 2 * pi / 3;
                                B = (int)(BS * System.Math.Sin(phase1)) + BS;
                                G = (int)(GS * System.Math.Sin(phase2)) + GS;
                                R = (int)(RS * System.Math.Sin(phase3)) + RS;
                                break;
                                }



                                case 14:
                                {
                                // Hue depends only on the band index, so each contour is one flat
                                // colour; period / levelRange is about 1 / contours, giving roughly two hue cycles over
                                // all bands.
                                double phase = 4.0 * pi * (i * ((double)period / levelRange) + 0.5);
                                double phase1 = phase;
                                double phase2 = phase + 4 * pi / 3;
                                double phase3 = phase + 2 * pi / 3;
                                B = (int)(BS * System.Math.Sin(phase1)) + BS;
                                G = (int)(GS * System.Math.Sin(phase2)) + GS;
                                R = (int)(RS * System.Math.Sin(phase3)) + RS;
                                break;
                                }


                                case 15:
                                {
                                // fades to the opposite colour across defined range apart from threshold
                                B = (int)(BS * Q1 + (255 - BS) * R1);
                                G = (int)(GS * Q1 + (255 - GS) * R1);
                                R = (int)(RS * Q1 + (255 - RS) * R1);
                                A = AS;
                                break;
                                }

                            }
                           

                        } // within the lights

                        // Written back every pass, not just when a branch matched, so pixels
                        // outside all bands still get the blurred colour re-clamped.
                        dstPixel = ColorBgra.FromBgra

                        (
                        Int32Util.ClampToByte(B),  // clamps values to 0 to 255
                        Int32Util.ClampToByte(G),
                        Int32Util.ClampToByte(R),
                        Int32Util.ClampToByte(A)
                        );

                        dst[c, r] = dstPixel;

                    }

                }

            }

        }

    }

    // --End of plugin
}
