/*
 * Provides a Paint.NET colour effect that finds source pixels resembling a chosen colour and
 * recolours them. OnCreatePropertyCollection and OnCreateConfigUI define nine settings keyed by
 * PropertyNames. OnSetRenderInfo copies the user's values into the Amount fields, and OnRender
 * then hands each region of interest to Render, which reads only those fields and the source
 * surface. For every pixel, Render measures a difference from the detect colour by one of eight
 * methods. When that difference falls under the tolerance, it mixes in the replacement colour and
 * alpha, either fully or by a blend weight. A keep-unaltered option instead keeps matched pixels
 * in their own colour and makes the rest transparent.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
namespace recolourchoiceEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sample Author";
            }
        }
        public string Copyright
        {
            get
            {
                // Reads the first AssemblyCopyrightAttribute declared on the plugin's own
                // assembly, so the text comes from assembly metadata rather than from code here.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }
        public string DisplayName
        {
            get
            {
                // The display name likewise comes from the assembly's AssemblyProductAttribute.
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }
        public Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }
        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    /// <summary>
    /// The settings are rebuilt as a property collection, copied into the Amount fields before
    /// rendering, and applied pixel by pixel in Render.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "recolourchoice")]
    public class recolourchoiceEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "recolour choice";
            }
        }
        public static Image StaticIcon
        {
            get
            {
                // Loads an embedded resource named recolourchoice.png, looked up relative to this
                // type's namespace; a new Bitmap is built on every access.
                return new Bitmap(typeof(recolourchoiceEffectPlugin), "recolourchoice.png");
            }
        }
        /// <summary>
        /// Keys that tie each property in the collection to its dialog control and to the value
        /// read back in OnSetRenderInfo; the numbering follows the Amount fields.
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
            Amount8,
            Amount9
        }
        /// <summary>
        /// The ordinal of each option (0 to 7) becomes Amount1 and selects the matching case of the
        /// switch in Render, so reordering these would change which detection method each label
        /// runs.
        /// </summary>
        public enum Amount1Options
        {
            Amount1Option1,
            Amount1Option2,
            Amount1Option3,
            Amount1Option4,
            Amount1Option5,
            Amount1Option6,
            Amount1Option7,
            Amount1Option8,
        }
        /// <summary>
        /// Working copies of the settings; OnSetRenderInfo overwrites each of them from the token
        /// before rendering, and Render reads these rather than the properties.
        /// </summary>
        private byte Amount1 = 0;
        private ColorBgra Amount2 = ColorBgra.FromBgr(120, 124, 172);
        private bool Amount3 = true;
        private int Amount4 = 255;
        private double Amount5 = 10;
        private ColorBgra Amount6 = ColorBgra.FromBgr(255, 0, 0);
        private int Amount7 = 255;
        private double Amount8 = 0;
        private bool Amount9 = false;

        /// <summary>
        /// Registers the effect under the "Color" submenu as configurable, so the host shows the
        /// dialog built below before rendering.
        /// </summary>
        public recolourchoiceEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(StaticListChoiceProperty.CreateForEnum<Amount1Options>(PropertyNames.Amount1, Amount1Options.Amount1Option1, false));
            // The detect colour defaults to the current primary colour, stored as an opaque 24-bit
            // integer from 0 to 0xffffff; its alpha is fixed at 255, and detection alpha comes
            // separately from Amount4.
            props.Add(new Int32Property(PropertyNames.Amount2, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(this.EnvironmentParameters.PrimaryColor.B,
                                                                                                           this.EnvironmentParameters.PrimaryColor.G,
                                                                                                           this.EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
            props.Add(new BooleanProperty(PropertyNames.Amount3, true));
            props.Add(new Int32Property(PropertyNames.Amount4, 255, 0, 255));
            props.Add(new DoubleProperty(PropertyNames.Amount5, 10, 0, 100));
            // The replacement colour defaults to the secondary colour, stored the same way, with
            // its alpha supplied by Amount7.
            props.Add(new Int32Property(PropertyNames.Amount6, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(this.EnvironmentParameters.SecondaryColor.B,
                                                                                                           this.EnvironmentParameters.SecondaryColor.G,
                                                                                                           this.EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount7, 255, 0, 255));
            // Blend defaults to 0, which makes every match a full replacement with a hard edge.
            props.Add(new DoubleProperty(PropertyNames.Amount8, 0, 0, 100));
            props.Add(new BooleanProperty(PropertyNames.Amount9, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            // The option labels below follow the order of Amount1Options, because their ordinals
            // pick the switch case in Render.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "colour detection method by:");
            PropertyControlInfo Amount1Control = configUI.FindControlForPropertyName(PropertyNames.Amount1);
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option1, "H,S & V");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option2, "B,G & R");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option3, "Euclidean distance");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option4, "tone (B + G + R) only");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option5, "tone (HSV Value)only");             //4
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option6, "Saturation only");                 //5
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option7, "Hue only");                        //6
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option8, "transparency value only (over-rides checkbox)");  //7  
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "colour to detect");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.ColorWheel);
            // An empty display name lets the checkbox show only its description text.
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "include transparency (alpha) in detection");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "detection  transparency");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "detection tolerance %");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "replacement colour");
            configUI.SetPropertyControlType(PropertyNames.Amount6, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "replacement transparency");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "blend edges");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChange, 0.01);            
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "keep unaltered detected only");
            return configUI;
        }

        /// <summary>
        /// Copies each token value into its Amount field before the base call, so the fields hold
        /// the new settings when OnRender runs; Amount1 is the chosen option's ordinal, 0 to 7.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Update our working values from the new token (user input)
            Amount1 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
            // FromOpaqueInt32 rebuilds the colour from the 24-bit value with full alpha.
            Amount2 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value);
            Amount3 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount3)).Value;
            Amount4 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;
            Amount5 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount5)).Value;
            Amount6 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value);
            Amount7 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount7)).Value;
            Amount8 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount8)).Value;
            Amount9 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount9)).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets the dialog's title text, then lets the base class apply its own window settings.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "recolour choice                          April 2012 Sample Author";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch of rectangles needs no work.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Each rectangle in the assigned slice of rois is rendered independently from
                // source to destination, and Render writes only inside the rectangle it is given.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // Every pixel is read from the source surface and written once to the
                    // destination, so results never depend on already-recoloured neighbours.
                    ColorBgra pixel = src[x, y];
                    int pixelB = pixel.B;
                    int pixelG = pixel.G;
                    int pixelR = pixel.R;
                    int pixelA = pixel.A;               

                    //amount2 = detect color
                    int amount2B = Amount2.B;
                    int amount2G = Amount2.G;
                    int amount2R = Amount2.R;

                    //amount4 = detect transparency                   
                    int amount4A = Amount4;                    

                    //convert tolerance
                    double amount5tol = Amount5 / 100;
                    // The tolerance percent becomes a fraction and then each comparison's own
                    // scale: 10% gives 0.1, so 25.5 for alpha and channels, 10 for saturation and
                    // value, 36 degrees for hue, 44.167 for distance and 76.5 for the B+G+R sum. A
                    // tolerance of 0 matches nothing, since every test below is a strict less-than
                    // against a non-negative difference, and no division by it is ever reached.
                    double amount5tolA = amount5tol * 255;  //255
                    double amount5tolP = amount5tol * 100;  //100
                    double amount5tolH = amount5tol * 360;  //360
                    // 441.67 is the length of the vector (255, 255, 255), the largest distance
                    // between two colours.
                    double amount5tolE = amount5tol * 441.67; // distance
                    double amount5tolT = amount5tol * 765;  // B + G + R

                    //convert blend                    
                    double amount8blend = Amount8 / 100;

                    //amount6 = replacement colour
                    int amount6B = Amount6.B;
                    int amount6G = Amount6.G;
                    int amount6R = Amount6.R;

                    //amount7 = replacement transparency
                    int amount7A = Amount7;

                    // Both the pixel and the detect colour are converted to HSV so that methods 0,
                    // 4, 5 and 6 compare hue on a 0-360 scale and saturation and value on a 0-100
                    // scale, matching the tolerances above.
                    Color _targetColor = pixel.ToColor();
                    HsvColor _targetHSV = HsvColor.FromColor(_targetColor);

                    int targetH = _targetHSV.Hue;
                    int targetS = _targetHSV.Saturation;
                    int targetV = _targetHSV.Value;

                    Color _amount2color = Amount2.ToColor();
                    HsvColor _amount2HSV = HsvColor.FromColor(_amount2color);

                    int amount2H = _amount2HSV.Hue;
                    int amount2S = _amount2HSV.Saturation;
                    int amount2V = _amount2HSV.Value;

                    //Set solidity to 100%
                    double foundSolidH = 1;

                    // alphaDiff is measured against the detection transparency Amount4, not
                    // against the detect colour's alpha, which is always 255.
                    int alphaDiff = Math.Abs(pixelA - amount4A);
                    // Hue wraps round at 360, so the difference is taken the short way round.
                    double hueDiff = Math.Min(Math.Abs(targetH - amount2H), 360 - Math.Abs(targetH - amount2H));
                    // For hues 350 and 10, the direct difference is 340 and the other way round is
                    // 360 - 340 = 20, so hueDiff is 20.
                    double saturationDiff = Math.Abs(targetS - amount2S);
                    double valueDiff = Math.Abs(targetV - amount2V);
                    
                    // foundSolidH is the original pixel's weight in the output; it starts at 1
                    // (pixel unchanged) and stays there unless a case matches or if Amount1 is
                    // outside 0 to 7. A pixel matches only if each tested difference is strictly
                    // below its tolerance and, when Amount3 is set, alphaDiff is below the alpha
                    // tolerance. A match sets foundSolidH to the blend fraction (Amount8 / 100)
                    // times difference over tolerance, so an exact match gives 0, a full
                    // replacement.
                    switch (Amount1)
                    {
                        //check HSV & alpha:

                        case 0:
                           
                            //Hue(color) tolerance
                            if (hueDiff < amount5tolH)
                            {                                
                                //Saturation (colorfulness) tolerance
                                if (saturationDiff < amount5tolP)
                                {
                                    //Value (brightness) tolerance
                                    if (valueDiff < amount5tolP)
                                    {
                                        // With Amount3 off, alpha is not checked at all. Each of
                                        // the three ratios that follow is below 1, so their sum
                                        // lies under 3 before scaling by blend; anything above 1
                                        // is clamped after the switch.
                                        if (Amount3 == false || (Amount3 == true && alphaDiff < amount5tolA)) 
                                        {                                            
                                            //calculate scale of similarity with restrictions
                                            foundSolidH = (amount8blend) * (hueDiff / amount5tolH + saturationDiff / amount5tolP + valueDiff / amount5tolP);
                                        }
                                    }
                                }
                            }        
                            break;

                        //check each channel B, G & R:
                        case 1:
                            // The three channel differences are later summed and divided by a
                            // single channel's tolerance, so the result can approach three times
                            // the blend fraction before clamping.
                            int blueDiff = Math.Abs(pixelB - amount2B);
                            int greenDiff = Math.Abs(pixelG - amount2G);
                            int redDiff = Math.Abs(pixelR - amount2R);

                            //Blue tolerance
                            if (blueDiff < amount5tolA)
                            {
                                //Green tolerance
                                if (greenDiff < amount5tolA)
                                {
                                    //Red tolerance
                                    if (redDiff < amount5tolA)
                                    {
                                        if ((Amount3 == true && alphaDiff < amount5tolA) || Amount3 == false)
                                        {   
                                            //calculate scale of similarity with restrictions
                                            foundSolidH = (amount8blend) * (blueDiff + greenDiff + redDiff) / amount5tolA;
                                        }
                                    }
                                }
                            }

                            break;

                        //check Euclidean (like a * a+ b * b  = c * c)
                        case 2:
                            // The straight-line distance between the two colours in B, G, R space.
                            double distance = Math.Sqrt((pixelB - amount2B) * (pixelB - amount2B) + (pixelG - amount2G) * (pixelG - amount2G) + (pixelR - amount2R) * (pixelR - amount2R));

                            // For example, a 10% tolerance gives 44.167; a distance of 22 gives 22
                            // / 44.167 ≈ 0.498, and with blend 50%, foundSolidH ≈ 0.249.
                            if (distance < amount5tolE)
                            {
                                if ((Amount3 == true && alphaDiff < amount5tolA) || Amount3 == false)
                                {                                    
                                    //calculate scale of similarity with restrictions
                                    foundSolidH = (amount8blend) * distance / amount5tolE;
                                }
                            }

                            break;

                        //check greyscale summation:
                        case 3:
                            // Each sum ranges from 0 to 765, which is why the tone tolerance is
                            // scaled to 765.
                            int pixSum = pixelB + pixelG + pixelR;
                            int amount2Sum = amount2B + amount2G + amount2R;
                            double toneDiff = Math.Abs(pixSum - amount2Sum);

                            if (toneDiff < amount5tolT)
                            {
                                if ((Amount3 == true && alphaDiff < amount5tolA) || Amount3 == false)
                                {
                                    //calculate scale of similarity with restrictions
                                    foundSolidH = (amount8blend) * toneDiff / amount5tolT;
                                }
                            }

                            break;

                        //check Value channel (of HSV) only
                        case 4:
                            if (valueDiff < amount5tolP)
                            {
                                if ((Amount3 == true && alphaDiff < amount5tolA) || Amount3 == false)
                                {
                                    //calculate scale of similarity with restrictions
                                    foundSolidH = (amount8blend) * valueDiff / amount5tolP;
                                }
                            }

                            break;

                        //check Saturation channel (of HSV) only
                        case 5:
                            if (saturationDiff < amount5tolP)
                            {
                                if ((Amount3 == true && alphaDiff < amount5tolA) || Amount3 == false)
                                {
                                    //calculate scale of similarity with restrictions
                                    foundSolidH = (amount8blend) * saturationDiff / amount5tolP;
                                }
                            }

                            break;

                        //check Hue channel (of HSV) only 
                        case 6:
                            if (hueDiff < amount5tolH)
                            {
                                if ((Amount3 == true && alphaDiff < amount5tolA) || Amount3 == false)
                                {
                                    //calculate scale of similarity with restrictions
                                    foundSolidH = (amount8blend) * hueDiff / amount5tolH;
                                }
                            }

                            break;

                        //check Alpha channel value only  
                        case 7:
                            // Only alpha is tested here, and the Amount3 checkbox is not
                            // consulted, as the option label says.
                            if (alphaDiff < amount5tolA)
                            {
                                //calculate scale of similarity
                                foundSolidH = (amount8blend) * alphaDiff / amount5tolA;
                            }

                            break;
                    }

                    //hard edge match

                    if (foundSolidH > 1)
                    {
                        // Clamping keeps both weights within 0 to 1, so the mix below stays
                        // between the two colours.
                        foundSolidH = 1;
                    }

                    // foundSolidBlend1 is the replacement weight, and foundSolidBlend2 works out
                    // to foundSolidH, the original's weight; the two always sum to 1.
                    double foundSolidBlend1 = 1 - foundSolidH;
                    double foundSolidBlend2 = 1 - foundSolidBlend1;

                    // Continuing the Euclidean example, foundSolidH 0.249 gives a replacement
                    // weight of 0.751. A replacement blue of 255 over an original blue of 100 then
                    // gives 255*0.751 + 100*0.249 ≈ 216.4, which the cast truncates to 216.
                    pixelB = (int)((amount6B * foundSolidBlend1) + (pixelB * foundSolidBlend2));
                    pixelG = (int)((amount6G * foundSolidBlend1) + (pixelG * foundSolidBlend2));
                    pixelR = (int)((amount6R * foundSolidBlend1) + (pixelR * foundSolidBlend2));
                    pixelA = (int)((amount7A * foundSolidBlend1) + (pixelA * foundSolidBlend2));

                    //keep unaltered option
                    if (Amount9 == true)
                    {
                        // With keep-unaltered on, a matched pixel keeps its source colour, and its
                        // source alpha is scaled by the replacement weight, so an exact match
                        // keeps its source alpha and blended matches fade; the replacement colour
                        // and transparency are then ignored.
                        if (foundSolidBlend1 > 0)
                        {
                            pixelB = src[x, y].B;
                            pixelG = src[x, y].G;
                            pixelR = src[x, y].R;
                            pixelA = (int)(src[x, y].A * foundSolidBlend1);                            
                        }
                        // Pixels with replacement weight 0 become fully transparent; these are
                        // unmatched pixels, or matches whose weight was clamped to 1, leaving only
                        // the detected area visible.
                        if (foundSolidBlend1 == 0)
                        {
                            pixelA = 0;
                        }
                    }                    
                    
                    //Render 
                    pixel = ColorBgra.FromBgra(Int32Util.ClampToByte(pixelB),
                                               Int32Util.ClampToByte(pixelG),
                                               Int32Util.ClampToByte(pixelR),
                                               Int32Util.ClampToByte(pixelA));
                    // Each channel was clamped to 0-255 before packing, so the written pixel is
                    // always a valid colour.
                    dst[x, y] = pixel;
                }
            }
        }
    }
}
