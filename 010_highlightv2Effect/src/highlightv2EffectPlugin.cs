/*
 * Renders one of eleven star, ray and ring highlight patterns around a chosen centre and blends it
 * over the source image. Paint.NET first builds the property list and dialog from PropertyNames.
 * OnSetRenderInfo then copies the chosen values into the Amount fields, and OnRender hands each
 * region of interest to Render. Render derives the colours, centre, rotation and radii from the
 * selection bounds and those fields. For each pixel it computes rotated coordinates and an
 * elliptical radius, lets the chosen switch case build a candidate colour in bPre..aPre, and mixes
 * that with the source by the Amount11 weight. Render reads only src and the fields and writes
 * only dst, so regions can be drawn in any order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;


namespace highlightv2Effect
{
    /// <summary>
    /// Effect class. The host calls OnCreatePropertyCollection and OnCreateConfigUI to build the
    /// dialog, then OnSetRenderInfo with the current token before rendering, then OnRender for
    /// batches of regions. Fields set in OnSetRenderInfo are therefore what Render reads.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "highlightv2")]
    public class highlightv2EffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            // Name shown in the menu and the dialog, passed to the base constructor.
            get { return "Highlight"; }
        }

        public static System.Drawing.Image StaticIcon
        {
            // Builds a new Bitmap from the embedded resource named highlight.png, looked up in
            // this type's assembly and namespace; every access creates another instance.
            get { return new System.Drawing.Bitmap(typeof(highlightv2EffectPlugin), "highlight.png"); }
        }

        /// <summary>
        /// Keys shared by the property list, the dialog controls and the token reads in
        /// OnSetRenderInfo. By their dialog labels, Amount1 is the centre, 2 the angle, 3 the
        /// ellipse flatness, 4 to 6 the inner, middle and outer radius factors, 7 the line width, 8
        /// the overall size, 9 the pattern type, 10 the tint and 11 the blend weight labelled
        /// transparency.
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
            Amount9,
            Amount10,
            Amount11
        }

        /// <summary>
        /// Choice values for Amount9. OnSetRenderInfo casts the chosen value to its position, so
        /// Amount9Option1 becomes case 0 and Amount9Option11 becomes case 10 in Render. The labels
        /// set in OnCreateConfigUI follow this same order.
        /// </summary>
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
            Amount9Option11
        }
        
        /// <summary>
        /// Render-time copies of the dialog settings. These initializers only matter until
        /// OnSetRenderInfo first overwrites every one of them.
        /// </summary>
        private Pair<double, double> Amount1 = Pair.Create(0.0, 0.0);
        private double Amount2 = 0.0;
        private double Amount3 = 0.0;
        private double Amount4 = 2.0;
        private double Amount5 = 2.0;
        private double Amount6 = 2.0; 
        private double Amount7 = 2.0;
        private double Amount8 = 2.0 ;
        /// <summary>
        /// Pattern index 0 to 10 that selects the switch case in Render. Index 5 also halves
        /// radius0, and index 10 changes the black-tint fallback colour.
        /// </summary>
        private byte Amount9 = 0;
        /// <summary>
        /// Tint colour. Pure black here makes Render use the secondary colour instead, or grey for
        /// case 10.
        /// </summary>
        private ColorBgra Amount10 = ColorBgra.FromBgr(0, 0, 0);
        /// <summary>
        /// Weight of the pattern in the final mix, 0 to 255. 255 puts bPre fully into the output; 0
        /// leaves the source pixel unchanged.
        /// </summary>
        private int Amount11 = 255;

        /// <summary>
        /// Registers the effect under the Render submenu. Configurable makes the host show the
        /// dialog built from the property collection.
        /// </summary>
        public highlightv2EffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Declares the eleven settings with defaults and ranges. The ranges bound what the dialog
        /// accepts, so Render can expect, for example, Amount1 components in -1..1 and Amount8 of
        /// at least 0.01.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Centre offset as fractions of half the selection size, each axis in -1..1; (0,0) is
            // the middle of the selection.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new DoubleProperty  (PropertyNames.Amount2, 0.0 , -1.0 , 1.0));
            props.Add(new DoubleProperty  (PropertyNames.Amount3, 0.0 , -1.0 , 1.0));
            // Radius factors for the inner, middle and outer rings, 0..20. Render multiplies them
            // by radius0 times 1, 2 and 3 respectively.
            props.Add(new DoubleProperty  (PropertyNames.Amount4, 2.0 , 0.0 , 20.0));
            props.Add(new DoubleProperty  (PropertyNames.Amount5, 2.0 , 0.0 , 20.0));
            props.Add(new DoubleProperty  (PropertyNames.Amount6, 2.0 , 0.0 , 20.0));
            props.Add(new DoubleProperty  (PropertyNames.Amount7, 2.0 , 0.0 , 20.0));
            // Overall size has a lower bound of 0.01 rather than 0. It scales radius0, which every
            // ring radius is built from.
            props.Add(new DoubleProperty  (PropertyNames.Amount8, 2.0 , 0.01 , 20.0));
            // Defaults to the first pattern, which is case 0 in Render.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount9Options>(PropertyNames.Amount9, Amount9Options.Amount9Option1 , false));
            // Tint defaults to the current primary colour with alpha forced to 255, packed as an
            // RGB integer. The 0..0xFFFFFF range leaves no room for alpha, and OnSetRenderInfo
            // unpacks it with FromOpaqueInt32.
            props.Add(new Int32Property   (PropertyNames.Amount10, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0, 0x00ffffff));
            // Defaults to 255, so wherever the pattern is drawn it fully replaces the source.
            props.Add(new Int32Property(PropertyNames.Amount11, 255, 0, 255));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Starts from the default UI for the property list and adjusts labels, step sizes, pattern
        /// names and the tint control. Only presentation changes here, not the values Render
        /// receives.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            // Labels the centre picker and sets separate slider and spin-box steps for its X and Y
            // axes.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "position");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // Puts the source image under the centre picker so the user can aim at a spot. The
            // bitmap aliases the surface memory rather than copying it.
            Surface friendlySurface = EnvironmentParameters.SourceSurface;
            Bitmap friendlyBitmap = friendlySurface.CreateAliasedBitmap();
            ImageResource friendlyImage = PaintDotNet.ImageResource.FromImage(friendlyBitmap);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, friendlyImage);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.01);


            // Negative flatness gives a wide ellipse and positive a tall one, as the weights in
            // Render's r formula show.
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "wide ellipse/circle(0)/tall ellipse");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.01);

            // Amount4 sets radius1, which also sets the period of the sine colour terms, since
            // those cycle once across radius1.
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "inner radius or rainbow factor");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "middle radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "outer radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "overall line width");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "overall size");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChange, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "type of highlight ");
            // Labels are attached by enum value. Their leading numbers match the switch cases in
            // Render that draw each pattern.
            PropertyControlInfo amount9Data = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option1, "0.water glint");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option2, "1.rainbow flare");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option3, "2.false Sun");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option4, "3.sea urchin");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option5, "4.odd orb");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option6, "5.Saturn (planet = primary/secondary, ring = tint/primary)");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option7, "6.TNT");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option8, "7.hard hex sun");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option9, "8. 6 way mist");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option10, "9.Venus (5 way)");
            amount9Data.SetValueDisplayName(Amount9Options.Amount9Option11, "10.spectrum halo");

            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "tint (change primary/secondary for black/white)");
            // Shows the tint as a colour wheel; the underlying property is still the packed
            // integer.
            configUI.SetPropertyControlType(PropertyNames.Amount10, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "transparency");

            return configUI;
        }

        /// <summary>
        /// Copies every setting from the new token into the fields Render reads, so the unboxing
        /// happens once here rather than per pixel.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = ((Pair<double, double>)newToken.GetProperty(PropertyNames.Amount1).Value);
            Amount2 = (double)newToken.GetProperty(PropertyNames.Amount2).Value;
            Amount3 = (double)newToken.GetProperty(PropertyNames.Amount3).Value;
            Amount4 = (double)newToken.GetProperty(PropertyNames.Amount4).Value;
            Amount5 = (double)newToken.GetProperty(PropertyNames.Amount5).Value;
            Amount6 = (double)newToken.GetProperty(PropertyNames.Amount6).Value;
            Amount7 = (double)newToken.GetProperty(PropertyNames.Amount7).Value;
            Amount8 = (double)newToken.GetProperty(PropertyNames.Amount8).Value;
            // The choice value is the boxed enum. Casting it to int gives its position, and the
            // byte then stores that as the 0..10 case index.
            Amount9 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount9).Value;
            // Unpacks the integer into an opaque colour, so picking black compares equal to
            // ColorBgra.Black in Render.
            Amount10 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount10)).Value);
            Amount11 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount11)).Value;
            
            // The base call comes after all fields are set.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }
    
        /// <summary>
        /// Replaces the dialog's window title text before the base class applies its own window
        /// settings.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Highlight        Sam Painter     (August 2011)";
            base.OnCustomizeConfigUIWindowProperties(props);
        }
        
        /// <summary>
        /// Draws rois[startIndex] through rois[startIndex + length - 1]. Each rectangle gets a
        /// separate Render call that recomputes all per-call setup.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch returns at once; the loop would also do nothing for length 0.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Produces dst pixels for one rectangle. Setup derives colours, centre, rotation and radii
        /// from the selection and the fields. Each pixel then gets rotated coordinates (u, v), an
        /// elliptical radius r and blend weights. The chosen case overwrites bPre..aPre where its
        /// shape covers the pixel, and the result is mixed with the source and clamped to bytes.
        /// Mutable values such as rays and rainbowspace are locals of this call, so calls for other
        /// rectangles never share them.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra CurrentPixel;
            ColorBgra PrimaryColor = EnvironmentParameters.PrimaryColor;
            ColorBgra SecondaryColor = EnvironmentParameters.SecondaryColor;

            // Geometry comes from the selection's bounding rectangle, not the whole image, so
            // centre and sizes follow the selection even though the loop only touches rect.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            int r1, g1, b1, a1;
            // Colour set 2 is the tint with the secondary colour's alpha, set 3 the secondary
            // colour and set 4 the primary. Most cases blend from set 3 at the centre toward set 2
            // outward.
            int b2 = Amount10.B, g2 = Amount10.G, r2 = Amount10.R, a2 = SecondaryColor.A;
            // A black tint means the pattern uses the secondary colour's RGB instead.
            if (Amount10 == ColorBgra.Black)
            {
                b2 = SecondaryColor.B;
                g2 = SecondaryColor.G;
                r2 = SecondaryColor.R;
            }
            // For spectrum halo (case 10), black gives grey 175 instead. That case then shifts
            // each channel by sine terms of up to ±128 to make its colours.
            if (Amount10 == ColorBgra.Black && Amount9 == 10)
            {
                r2 = 175;
                g2 = 175;
                b2 = 175;
            }
            
            int b3 = SecondaryColor.B, g3 = SecondaryColor.G, r3 = SecondaryColor.R, a3 = SecondaryColor.A;
            int b4 = PrimaryColor.B, g4 = PrimaryColor.G, r4 = PrimaryColor.R, a4 = PrimaryColor.A;
            
            // Sets 5 and 6 are scratch colours. Each branch that reads them writes them first, so
            // values left from earlier pixels never reach the output.
            int b5 = b2;
            int b6 = b2;
            int g5 = g2;
            int g6 = g2;
            int r5 = r2;
            int r6 = r2;
            int a5 = a2;
            int a6 = a2;
            
            // Despite the names, transparency weights the pattern colour and opacity weights the
            // source. Amount11 = 255 gives 1.0 and 0.0; Amount11 = 51 gives 0.2 and 0.8.
            double transparency = Amount11 / 255.0;
            double opacity = 1.0 - transparency;
            
            // Angle constants in radians: 2π, 2π/3, π/2, π/4, 4π/3, π/3, π/6 and π/36 (5°), with
            // 2π/5 and π/10 (18°) further down for the five-armed pattern.
            double fulltheta = 2 * Math.PI;
            double thirdtheta = fulltheta / 3;
            double quartertheta = Math.PI / 2;
            double eighththeta = Math.PI / 4;
            double twothirds = 2 * thirdtheta;
            double sixththeta = Math.PI / 3;
            double twelftheta = Math.PI / 6;
            double seventysecondtheta = Math.PI / 36;
            // Slopes of the 60° and 30° lines (√3 and 1/√3), used by the sea urchin and odd orb
            // bands.
            double td = Math.Tan(sixththeta);
            double ts = Math.Tan(twelftheta);

            double fifththeta = fulltheta / 5;
            double twentieththeta = Math.PI / 10;

            int u, v;
            
            
            int selectionHeight = selection.Bottom - selection.Top;
            int selectionWidth = selection.Right - selection.Left;
            
            // Amount2 in -1..1 maps to a rotation of -π..π, so Amount2 = 0.5 turns the pattern by
            // 90°.
            double theta = Amount2 * Math.PI;
            double sinTheta = Math.Sin(theta);
            double cosTheta = Math.Cos(theta);
            // Because sin(π/2 - θ) = cos θ and cos(π/2 - θ) = sin θ, this pair just supplies cos θ
            // and sin θ for the v and u formulas below.
            double minClockTheta = quartertheta - theta;
            double sinClockTheta = Math.Sin(minClockTheta);
            double cosClockTheta = Math.Cos(minClockTheta);
            
            //Amount3 is flatness factor:
            
            double center1 = ((selectionWidth / 2)) * Amount1.First;
            // Centre offsets are each Amount1 component times half the selection size, halved in
            // integers first. An 800-wide selection with Amount1.First = 0.5 moves the centre 200
            // px right. A negative Second moves it up, because image y grows downward.
            double center2 = ((selectionHeight / 2)) * Amount1.Second;
            
            // Base unit for every radius: the sum of width and height times Amount8, divided by
            // 200. An 800 × 600 selection with Amount8 = 2 gives 1400 × 2 / 200 = 14 px. The cast
            // truncates, so tiny selections or sizes give 0.
            int radius0 = (int)((selectionWidth + selectionHeight) * Amount8 / 200);
            
            // Saturn (case 5) uses half the base unit, which shrinks all three of its radii.
            if (Amount9 == 5)
            {
                radius0 /= 2;
            }
            
            // Weights for the squared axes in the radius formula; Amount3 = 0.5 gives 1.5 for u²
            // and 0.5 for v².
            double radiusmod1 = 1.0 + Amount3;
            double radiusmod2 = 1.0 - Amount3;
            
            // Ring radii grow as 1, 2 and 3 times the base. With radius0 = 14 and the default
            // factors of 2, radius1 = 28, radius2 = 56 and radius3 = 84. The factors are
            // independent, so the radii need not be in increasing order.
            int radius1 = (int)(Amount4 * radius0);
            int radius2 = (int)(Amount5 * radius0 * 2.0);
            int radius3 = (int)(Amount6 * radius0 * 3.0);
          
            // Line width in pixels for bands measured in u, v units, and an angle multiplier in
            // the ray cases. halfWidth is used for the thinner cores.
            double width = Amount7;
            double halfWidth = width / 2;
            
            // Half-width of a ray in radians. Every case that reads rainbowspace assigns it first
            // in the same branch, so a value left from the previous pixel never reaches a test.
            double rainbowspace = fulltheta / 360;
            
            int x0 = (int)(selection.Left + (selectionWidth / 2) + center1);
            int y0 = (int)(selection.Top + (selectionHeight / 2) + center2);
            
            // Ray count and angular spacing. As with rainbowspace, each case that loops over rays
            // resets both before use.
            int rays = 7;

            double barwidth = fulltheta / rays;
            

            // Visits only the pixels of rect. Each output depends on its source pixel and per-call
            // values, never on other dst pixels.
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    // b1..a1 hold the source channels and are not changed until the final mix.
                    CurrentPixel = src[x, y];
                    b1 = CurrentPixel.B;
                    g1 = CurrentPixel.G;
                    r1 = CurrentPixel.R;
                    a1 = CurrentPixel.A;

                    // The candidate starts as the source pixel, so a pixel no case touches comes
                    // out unchanged after the final mix, up to truncation.
                    int bPre = b1;
                    int gPre = g1;
                    int rPre = r1;
                    int aPre = a1;

                    // Offsets from the centre, with y flipped so positive realY points up as in
                    // ordinary math axes.
                    int realX = x - x0;
                    int realY = -(y - y0);

                    // Rotates (realX, realY) by θ: u = x cos θ − y sin θ and v = x sin θ + y cos
                    // θ, truncated to int. With θ = 0, u = realX and v = realY.
                    u = (int)(realX * cosTheta + (-realY) * cosClockTheta);
                    v = (int)(realX * sinTheta + realY * sinClockTheta);
                    
                    // Elliptical distance. With Amount3 = 0.5, u counts at 1.5 and v at 0.5, so a
                    // given r is reached sooner along u and the ellipse is taller along v.
                    // Negative Amount3 gives the wide ellipse, and ±1 drops one axis entirely so
                    // contours become straight bands.
                    int r = (int)(Math.Sqrt(u * u * radiusmod1 + v * v * radiusmod2)); //wide or tall ellipse
                    // rRound weights both axes equally, so it stays circular. For either sign of
                    // Amount3 the factor becomes 1 − |Amount3|, making rRound no larger than the
                    // plain distance. Only Saturn reads it, for its round planet.
                    int rRound = (int)(Math.Sqrt(u * u * radiusmod1 + v * v * radiusmod1)); //ellipse or circle

                    if (Amount3 >= 0)
                    {
                    
                        rRound = (int)(Math.Sqrt(u * u * radiusmod2 + v * v * radiusmod2)); //ellipse or circle

                    }
                    
                    // Inner-ring weight: 0 at the centre, rising to just under 1 at radius1 (r =
                    // 14 with radius1 = 28 gives 0.498). The +0.1 keeps the divisor nonzero when
                    // radius1 truncates to 0. Beyond radius1 the weight exceeds 1.
                    double r0f = r / (radius1 + 0.1);
                    // Three sine waves over r0f, with phases 4π/3, 2π/3 and 2π (the same as 0),
                    // give each channel a different weight in -1..1, so blends shift hue with
                    // radius. Negative weights push past the endpoint colours, and the final clamp
                    // bounds the result.
                    double r0fSinB = Math.Sin(r0f * fulltheta + twothirds);
                    double r0fSinG = Math.Sin(r0f * fulltheta + thirdtheta);
                    double r0fSinR = Math.Sin(r0f * fulltheta + fulltheta);
                    // Triple-speed inner weight that reaches 1 at radius1 / 3; only the 6 way mist
                    // centre uses it.
                    double r0f3 = r * 3.0 / (radius1 + 0.1);
                    // The same 0-to-1 scaling against the middle and outer radii.
                    double r0fMiddle = r / (radius2 + 0.1);
                    double r0fOuter = r / (radius3 + 0.1);
                    
                    // Slopes of the pixel's direction, v/u and its reciprocal. These are double
                    // divisions, so u = 0 gives ±infinity and the centre gives NaN, which fails
                    // every comparison rather than throwing.
                    double vOrient = (double)v / u;
                    double vOrientInv = (double)u / v;
                    
                    // Each case writes bPre..aPre only where its shape covers the pixel. Later
                    // blocks in a case overwrite or blend onto earlier ones, so block order sets
                    // which layer ends up on top.
                    switch (Amount9)
                    {
                        
                        //water glint
                        
                        case 0:
                        {
                            {
                                if (r <= radius1)
                                {
                                    // Case 0 draws 29 thin rays inside radius1. rainbowspace =
                                    // width × π/720 is 0.25° per unit width, so width 2 makes each
                                    // ray ±0.5° wide.
                                    rainbowspace = width * Math.PI / 720;
                                    rays = 29;
                                    barwidth = fulltheta / rays;
                                    
                                    for (int count = 0; count < rays; count++)
                                    {
                                        // Ray test. A direction within rainbowspace of angle a has
                                        // slope v/u between tan(a − s) and tan(a + s). The
                                        // opposite direction has the same slope, so each count
                                        // marks a full line through the centre. The u/v test
                                        // mirrors that line across the u = v diagonal. When a ± s
                                        // straddles π/2, tan(a − s) exceeds tan(a + s) and nothing
                                        // matches.
                                        if ((vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)) || (vOrientInv >= Math.Tan(count * barwidth - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth + rainbowspace)))  //lines 
                                        {
                                            // Colour runs from secondary at the centre to tint at
                                            // radius1, then is faded toward the source by the same
                                            // weight, so the ray is strongest at the centre and
                                            // vanishes at radius1. With r0f = 0.5, source 0, tint
                                            // 200 and secondary 100: b5 = 150 and bPre = 75.
                                            b5 = (int)(b3 * (1 - r0f) + b2 * r0f);
                                            g5 = (int)(g3 * (1 - r0f) + g2 * r0f);
                                            r5 = (int)(r3 * (1 - r0f) + r2 * r0f);
                                            a5 = (int)(a3 * (1 - r0f) + a2 * r0f);
                                            
                                            bPre = (int)(b5 * (1 - r0f) + b1 * r0f);
                                            gPre = (int)(g5 * (1 - r0f) + g1 * r0f);
                                            rPre = (int)(r5 * (1 - r0f) + r1 * r0f);
                                            aPre = (int)(a5 * (1 - r0f) + a1 * r0f);
                                        }
                                    }
                                }
                                
                                // Tint bands within width of the diagonals u = v and u = −v,
                                // inside radius2. They are faded toward the current bPre by
                                // r0fMiddle, so they blend onto the rays above.
                                if (r <= radius2)
                                {
                                    if ((u <= v + width && u >= v - width) ||
                                        (v <= u + width && v >= u - width) ||
                                        (u <= -v - width && u > -v + width) ||
                                        (v <= -u + width && v >= -u - width))
                                    {
                                        bPre = (int)(b2 * (1 - r0fMiddle) + bPre * r0fMiddle);
                                        gPre = (int)(g2 * (1 - r0fMiddle) + gPre * r0fMiddle);
                                        rPre = (int)(r2 * (1 - r0fMiddle) + rPre * r0fMiddle);
                                        aPre = (int)(a2 * (1 - r0fMiddle) + aPre * r0fMiddle);
                                    }
                                }
                                
                                // Thinner secondary-colour cores on the same diagonals. They come
                                // after the tint bands, so the core lies on top.
                                if (r <= radius2)
                                {
                                    if ((u <= v + halfWidth && u >= v - halfWidth) ||
                                        (v <= u + halfWidth && v >= u - halfWidth) ||
                                        (u <= -v - halfWidth && u > -v + width) ||
                                        (v <= -u + halfWidth && v >= -u - halfWidth))
                                    {
                                        bPre = (int)(b3 * (1 - r0fMiddle) + bPre * r0fMiddle);
                                        gPre = (int)(g3 * (1 - r0fMiddle) + gPre * r0fMiddle);
                                        rPre = (int)(r3 * (1 - r0fMiddle) + rPre * r0fMiddle);
                                        aPre = (int)(a3 * (1 - r0fMiddle) + aPre * r0fMiddle);
                                    }
                                }
                                
                                // Tint cross along the u and v axes out to radius3, faded by
                                // r0fOuter. The next block lays a half-width secondary core on it.
                                if (r <= radius3)
                                {
                                    if (u <= width && u >= -width ||
                                        v <= width && v > -width)
                                    {
                                        bPre = (int)(b2 * (1 - r0fOuter) + bPre * r0fOuter);
                                        gPre = (int)(g2 * (1 - r0fOuter) + gPre * r0fOuter);
                                        rPre = (int)(r2 * (1 - r0fOuter) + rPre * r0fOuter);
                                        aPre = (int)(a2 * (1 - r0fOuter) + aPre * r0fOuter);
                                    }
                                }
                                
                                if (r <= radius3)
                                {
                                    if (u <= halfWidth && u >= -halfWidth ||
                                        v <= halfWidth && v > -halfWidth)
                                    {
                                        bPre = (int)(b3 * (1 - r0fOuter) + bPre * r0fOuter);
                                        gPre = (int)(g3 * (1 - r0fOuter) + gPre * r0fOuter);
                                        rPre = (int)(r3 * (1 - r0fOuter) + rPre * r0fOuter);
                                        aPre = (int)(a3 * (1 - r0fOuter) + aPre * r0fOuter);
                                    }
                                }
                                // Central spot of radius 2 × width, so its size follows the line
                                // width rather than the radii. It is coloured as the rays are, but
                                // blended onto the layered bPre.
                                if (r <= width * 2)
                                {
                                    b5 = (int)(b3 * (1 - r0f) + b2 * r0f);
                                    g5 = (int)(g3 * (1 - r0f) + g2 * r0f);
                                    r5 = (int)(r3 * (1 - r0f) + r2 * r0f);
                                    a5 = (int)(a3 * (1 - r0f) + a2 * r0f);

                                    bPre = (int)(b5 * (1 - r0f) + bPre * r0f);
                                    gPre = (int)(g5 * (1 - r0f) + gPre * r0f);
                                    rPre = (int)(r5 * (1 - r0f) + rPre * r0f);
                                    aPre = (int)(a5 * (1 - r0f) + aPre * r0f);
                                }
                            }
                            break;
                        }
                        
                        //rainbow flare
                        
                        case 1:
                        {
                            // Midpoint between the middle and outer radii, used to scale the
                            // central spot below; 70 with radius2 = 56 and radius3 = 84.
                            int ringMiddleRadius = (radius3 + radius2) / 2;
                            // Without the 0.001 a pixel at r = 0 would have a weight of exactly 0.
                            // If ringMiddleRadius is 0 the double division gives infinity or NaN rather
                            // than throwing.
                            double radiusStep1 = (double)r / (ringMiddleRadius) + 0.001;

                            // Inside radius1, eleven rays with half-width width × π/360 (0.5° per
                            // unit width), coloured by a rainbow that cycles once across radius1.
                            if (r <= radius1)
                            {
                                rays = 11;
                                barwidth = fulltheta / rays;
                                rainbowspace = width * Math.PI / 360;
                                
                                for (int count = 0; count < rays; count++)
                                {
                                    if ((vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)) || (vOrientInv >= Math.Tan(count * barwidth - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth + rainbowspace)))  //lines 
                                    {
                                        // Each channel adds a sine of amplitude 128 to the tint,
                                        // with phases 2π/3, 0 and 4π/3 for blue, green and red, so
                                        // hue rotates with distance. Values can leave 0..255 and
                                        // are clamped at the end.
                                        int bmod = (int)(Math.Sin(r0f * fulltheta + thirdtheta) * 128) + b2;
                                        int gmod = (int)(Math.Sin(r0f * fulltheta + 0.0) * 128) + g2;
                                        int rmod = (int)(Math.Sin(r0f * fulltheta + twothirds) * 128) + r2;

                                        b5 = (int)(b3 * (1 - r0f) + bmod * r0f);
                                        g5 = (int)(g3 * (1 - r0f) + gmod * r0f);
                                        r5 = (int)(r3 * (1 - r0f) + rmod * r0f);
                                        a5 = a3;
                                        bPre = (int)(b5 * (1 - r0f) + b1 * r0f);                                        
                                        gPre = (int)(g5 * (1 - r0f) + g1 * r0f);
                                        rPre = (int)(r5 * (1 - r0f) + r1 * r0f);
                                        aPre = (int)(a5 * (1 - r0f) + a1 * r0f);
                                    }
                                }
                            }
                            
                            // Halo of 19 rays confined to the band between radius2 and radius3,
                            // with half-width 0.125° per unit width.
                            if (r <= radius3 && r >= radius2)
                            {
                                rays = 19;
                                barwidth = fulltheta / rays;
                                rainbowspace = width * quartertheta / 720;
                                int radiusStep2 = radius3 - radius2;
                                // Position across the band, from −0.5 at radius2 to 0.5 at
                                // radius3. The cosine of π times it is 0 at both edges and 1
                                // midway. With radius2 = 56 and radius3 = 84, r = 70 gives 0 and
                                // full weight, and r = 63 gives −0.25 and about 0.71.
                                double radiusStep3 = (double)(r - radius2 - radiusStep2 / 2) / radiusStep2;
                                double cosine = Math.Cos(radiusStep3 * Math.PI);
                                double oneMinusCosine = 1.0 - cosine;

                                for (int count = 0; count < rays; count++)
                                {
                                    if ((vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)) || (vOrientInv >= Math.Tan(count * barwidth - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth + rainbowspace)))  //lines 
                                    {
                                        {
                                            int bmod = (int)(Math.Sin(r0f * fulltheta + thirdtheta) * 128) + b2;
                                            int gmod = (int)(Math.Sin(r0f * fulltheta + 0.0) * 128) + g2;
                                            int rmod = (int)(Math.Sin(r0f * fulltheta + twothirds) * 128) + r2;

                                            b5 = (int)(b3 * (1 - r0fMiddle) + bmod * r0fMiddle);
                                            g5 = (int)(g3 * (1 - r0fMiddle) + gmod * r0fMiddle);
                                            r5 = (int)(r3 * (1 - r0fMiddle) + rmod * r0fMiddle);
                                            a5 = a3;
                                            // Only a sixth of the cosine-weighted mix is used; the
                                            // other five sixths are the source (b1 × 5 / 6 in
                                            // integer arithmetic), so this halo stays faint.
                                            bPre = (int)((b5 * cosine + b1 * oneMinusCosine) / 6) + b1 * 5 / 6;
                                            gPre = (int)((g5 * cosine + g1 * oneMinusCosine) / 6) + g1 * 5 / 6;
                                            rPre = (int)((r5 * cosine + r1 * oneMinusCosine) / 6) + r1 * 5 / 6;
                                            aPre = (int)((a5 * cosine + a1 * oneMinusCosine) / 6) + a1 * 5 / 6;
                                        }
                                    }
                                }
                            }
                            
                            // Diagonal bands inside radius2. Unlike case 0, they fade toward the
                            // source b1, so they replace whatever the rays above wrote for those
                            // pixels.
                            if (r <= radius2)
                            {
                                if ((u <= v + width && u >= v - width) ||
                                    (v <= u + width && v >= u - width) ||
                                    (u <= -v - width && u > -v + width) ||
                                    (v <= -u + width && v >= -u - width))
                                {
                                    b5 = (int)(b3 * (1 - r0fMiddle) + b2 * r0fMiddle);
                                    g5 = (int)(g3 * (1 - r0fMiddle) + g2 * r0fMiddle);
                                    r5 = (int)(r3 * (1 - r0fMiddle) + r2 * r0fMiddle);
                                    a5 = (int)(a3 * (1 - r0fMiddle) + a2 * r0fMiddle);
                                    bPre = (int)(b5 * (1 - r0fMiddle) + b1 * r0fMiddle);
                                    gPre = (int)(g5 * (1 - r0fMiddle) + g1 * r0fMiddle);
                                    rPre = (int)(r5 * (1 - r0fMiddle) + r1 * r0fMiddle);
                                    aPre = (int)(a5 * (1 - r0fMiddle) + a1 * r0fMiddle);
                                }
                            }
                            
                            // Axis cross out to radius3, again computed from the source b1, so it
                            // overwrites earlier layers.
                            if (r <= radius3)
                            {
                                if ((u <= width && u >= -width) ||
                                    (v <= width && v >= -width) ||
                                    (u <= -width && u >= width) ||
                                    (v <= width && v >= -width))
                                {
                                    b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                    g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                    r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                    a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);
                                    bPre = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                    gPre = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                    rPre = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                    aPre = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                }
                            }
                            // Central spot of radius 3.5 × width (7 px at width 2), drawn last so
                            // it covers everything beneath. It runs from secondary at the centre
                            // toward tint by radiusStep1, with no source in the mix.
                            if (r <= halfWidth * 5 + width)
                            {                                    
                                    bPre = (int)(b3 * (1 - radiusStep1) + b2 * radiusStep1);
                                    gPre = (int)(g3 * (1 - radiusStep1) + g2 * radiusStep1);
                                    rPre = (int)(r3 * (1 - radiusStep1) + r2 * radiusStep1);
                                    aPre = (int)(a3 * (1 - radiusStep1) + a2 * radiusStep1);
                            }            
                            break;
                        }
                        
                        //false Sun
                        
                        case 2:
                        {
                            // Core weight is r over half of radius1: 0 at the centre and 1 at
                            // radius1 / 2 (r = 7 with radius1 = 28 gives 0.5). radius1 / 2 is
                            // integer division; when it is 0, the double division yields infinity
                            // or NaN rather than throwing.
                            double radiusStep2 = (double)r / (radius1 / 2);
                            
                            // Broad disc out to radius3, from secondary at the centre toward tint,
                            // faded to the source by r0fOuter.
                            if (r <= radius3)
                            {
                                b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);

                                bPre = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                gPre = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                rPre = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                aPre = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                            }
                            
                            // Eleven rays inside radius2 with half-width 0.25° per unit width.
                            // They are built from the source pixel and replace the disc colour
                            // where they fall.
                            if (r <= radius2)
                            {
                                rays = 11;
                                barwidth = fulltheta / rays;
                                rainbowspace = width * Math.PI / 720;
                                
                                for (int count = 0; count < rays; count++)
                                {
                                    {
                                        if ((vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)) || (vOrientInv >= Math.Tan(count * barwidth - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth + rainbowspace)))  //lines 
                                        {
                                            b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                            g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                            r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                            a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);
     
                                            b6 = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                            g6 = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                            r6 = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                            a6 = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                            
                                            // Blends the plain colour b5 with its source-faded
                                            // version b6 by r0fMiddle. The ray is b5 near the
                                            // centre and reaches the b6 mix at radius2.
                                            bPre = (int)(b5 * (1 - r0fMiddle) + b6 * r0fMiddle);
                                            gPre = (int)(g5 * (1 - r0fMiddle) + g6 * r0fMiddle);
                                            rPre = (int)(r5 * (1 - r0fMiddle) + r6 * r0fMiddle);
                                            aPre = (int)(a5 * (1 - r0fMiddle) + a6 * r0fMiddle);
                                        }
                                    }
                                }
                            }
                            
                            // A second set of eleven rays inside radius2 / 2, twice as wide. The
                            // slope test is turned by +π/44 and the mirrored u/v test by −π/44,
                            // which offsets this set from the first.
                            if (r <= radius2 / 2)
                            {
                                rays = 11;
                                double rotate = Math.PI / (rays * 4);
                                rainbowspace = width * Math.PI / 360;
                                barwidth = fulltheta / rays;
                                for (int count = 0; count < rays; count++)
                                {
                                    if ((vOrient >= Math.Tan(count * barwidth + rotate - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rotate + rainbowspace)) || (vOrientInv >= Math.Tan(count * barwidth - rotate - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth - rotate + rainbowspace)))  //lines 
                                    {
                                        b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                        g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                        r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                        a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);

                                        b6 = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                        g6 = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                        r6 = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                        a6 = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                        
                                        bPre = (int)(b5 * (1 - r0fMiddle) + b6 * r0fMiddle);
                                        gPre = (int)(g5 * (1 - r0fMiddle) + g6 * r0fMiddle);
                                        rPre = (int)(r5 * (1 - r0fMiddle) + r6 * r0fMiddle);
                                        aPre = (int)(a5 * (1 - r0fMiddle) + a6 * r0fMiddle);
                                    }
                                }
                            }
                            
                            // Core inside radius1 / 2. It mixes the colour b5 with b6, which
                            // carries the layered bPre, by radiusStep2, so the centre is pure b5
                            // and the core edge is the b6 mix.
                            if (r <= radius1 / 2)
                            {
                                    b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                    g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                    r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                    a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);

                                    b6 = (int)(b5 * (1 - r0fOuter) + bPre * r0fOuter);
                                    g6 = (int)(g5 * (1 - r0fOuter) + gPre * r0fOuter);
                                    r6 = (int)(r5 * (1 - r0fOuter) + rPre * r0fOuter);
                                    a6 = (int)(a5 * (1 - r0fOuter) + aPre * r0fOuter);
                                    
                                    bPre = (int)(b5 * (1 - radiusStep2) + b6 * radiusStep2);
                                    gPre = (int)(g5 * (1 - radiusStep2) + g6 * radiusStep2);
                                    rPre = (int)(r5 * (1 - radiusStep2) + r6 * radiusStep2);
                                    aPre = (int)(a5 * (1 - radiusStep2) + a6 * radiusStep2);
                            }
                            
                            break;
                        }

                        //sea urchin
                        
                        case 3:
                        {
                            // Spines get wider toward the centre: the band half-width is radius1 *
                            // width / r. With radius1 = 28, width = 2 and r = 7, that is 8 px. rAtLeast1
                            // is clamped to 1 so that r = 0 does not divide by zero.
                            if (r <= radius1)
                            {
                                int rAtLeast1 = r;
                                if (rAtLeast1 == 0)
                                {
                                    rAtLeast1 = 1;
                                }
                                int width1 = (int)(radius1 * width / rAtLeast1);
                                int width2 = (int)(radius1 * width * 2.0 / rAtLeast1);
                                
                                double angle1 = twelftheta / 2;
                                double slope15 = Math.Tan(angle1); 
                                double slope45 = Math.Tan(eighththeta);
                                double angle2 = twelftheta + eighththeta;
                                double slope75 = Math.Tan(angle2);
                                // Six spine bands through the centre, at 15°, 45° and 75° and
                                // their mirrors across the v axis (the −u terms). The 75° pair
                                // uses the doubled width2.
                                if ((v >= slope15 * u - width1 && v <= slope15 * u + width1) ||     //cw
                                    (v >= slope45 * u - width1 && v <= slope45 * u + width1) ||    //cw
                                    (v >= slope75 * u - width2 && v <= slope75 * u + width2) ||  //ccw
                                    (v >= slope15 * -u - width1 && v <= slope15 * -u + width1) ||     //cw-negative
                                    (v >= slope45 * -u - width1 && v <= slope45 * -u + width1) ||    //cw-negative
                                    (v >= slope75 * -u - width2 && v <= slope75 * -u + width2))  //ccw-negative
                                {
                                    b5 = (int)(b3 * (1 - r0f) + b2 * r0f);
                                    g5 = (int)(g3 * (1 - r0f) + g2 * r0f);
                                    r5 = (int)(r3 * (1 - r0f) + r2 * r0f);
                                    a5 = (int)(a3 * (1 - r0f) + a2 * r0f);
                                
                                    bPre = (int)(b5 * (1 - r0f) + b1 * r0f);
                                    gPre = (int)(g5 * (1 - r0f) + g1 * r0f);
                                    rPre = (int)(r5 * (1 - r0f) + r1 * r0f);
                                    aPre = (int)(a5 * (1 - r0f) + a1 * r0f);
                                }
                            }
                            
                            // Middle layer: bands along the 30° and 150° lines (slope ts) and
                            // along the v axis (|u| ≤ width3), widening toward the centre like the
                            // inner layer.
                            if (r <= radius2)
                            {
                                int rAtLeast1 = r;
                                if (rAtLeast1 == 0)
                                {
                                    rAtLeast1 = 1;
                                }
                                int width3 = (int)(radius2 * width / rAtLeast1);
                                
                                if ((v >= ts * u - width3 && v <= ts * u + width3) ||
                                    (v >= ts * -u - width3 && v <= ts * -u + width3) || 
                                    ((u >= -width3 && u <= width3))) //lines y = ax
                                {
                                    b5 = (int)(b3 * (1 - r0fMiddle) + b2 * r0fMiddle);
                                    g5 = (int)(g3 * (1 - r0fMiddle) + g2 * r0fMiddle);
                                    r5 = (int)(r3 * (1 - r0fMiddle) + r2 * r0fMiddle);
                                    a5 = (int)(a3 * (1 - r0fMiddle) + a2 * r0fMiddle);
                                
                                    bPre = (int)(b5 * (1 - r0fMiddle) + b1 * r0fMiddle);
                                    gPre = (int)(g5 * (1 - r0fMiddle) + g1 * r0fMiddle);
                                    rPre = (int)(r5 * (1 - r0fMiddle) + r1 * r0fMiddle);
                                    aPre = (int)(a5 * (1 - r0fMiddle) + a1 * r0fMiddle);
                                }
                            }
                            
                            // Outer layer: bands along the 60° and 120° lines (slope td) and a
                            // half-width band along the u axis, reaching radius3.
                            if (r <= radius3)
                            {
                                int rAtLeast1 = r;
                                if (rAtLeast1 == 0)
                                {
                                    rAtLeast1 = 1;
                                }
                                int width3 = (int)(radius3 * width / rAtLeast1);    
                                int width5 = (int)(radius3 * halfWidth / rAtLeast1);   
                                
                                if ((v >= td * u - width3 && v <= td * u + width3) ||
                                    (v >= td * -u - width3 && v <= td * -u + width3) || 
                                    ((v >= -width5 && v <= width5)))  //lines y = ax
                                {
                                    b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                    g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                    r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                    a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);
                                
                                    bPre = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                    gPre = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                    rPre = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                    aPre = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                }
                            }
                            
                            break;
                        }
                        
                        //odd orb
                        
                        case 4:
                        {
                            // r > 0 already excludes the centre, so the clamp below never changes
                            // rAtLeast1.
                            if (r <= radius3 && r > 0)
                            {
                                int rAtLeast1 = r;
                                if (rAtLeast1 == 0)
                                {
                                    rAtLeast1 = 1;
                                }
                                // Band width shrinks linearly to 0 at radius3. Because r / 2 is
                                // integer division, the result is about (radius3 − r) × width / 2.
                                // With radius3 = 84, width = 2 and r = 10: 74 × 2 × 5 / 10 = 74.
                                int width1 = (int)((radius3 - r) * width * (r / 2) / rAtLeast1);
                                
                                // Bands along the 30° and 150° lines and the v axis, coloured per
                                // channel by the sine weights so the spokes change hue with
                                // radius.
                                if ((v >= ts * u - width1 && v <= ts * u + width1) ||
                                    (v >= ts * -u - width1 && v <= ts * -u + width1) || 
                                    ((u >= -width1 && u <= width1)))  //lines y = ax
                                {
                                    b5 = (int)(b3 * (1 - r0fSinB) + b2 * r0fSinB);
                                    g5 = (int)(g3 * (1 - r0fSinG) + g2 * r0fSinG);
                                    r5 = (int)(r3 * (1 - r0fSinR) + r2 * r0fSinR);
                                    a5 = (int)(a3 * (1 - r0fSinR) + a2 * r0fSinR);
                                
                                    bPre = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                    gPre = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                    rPre = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                    aPre = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                }
                            }
                            
                            if (r <= radius1 && r > 0)
                            {
                                rays = 18;
                                barwidth = fulltheta / 18;
                                // r / radius1 is integer division: 0 for r < radius1 and 1 at r =
                                // radius1. Rays are therefore width × 1° wide, except on that last
                                // ring, where width radians are added.
                                rainbowspace = width * Math.PI / 180 + r / radius1 * width;
                                for (int count = 0; count < 18; count++)
                                {
                                    if ((r > 0 && vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)) ||   //lines y = ax
                                        (r > 0 && vOrientInv >= Math.Tan(count * barwidth - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth + rainbowspace)))   //lines x = ay
                                    
                                    {
                                        b5 = (int)(b3 * (1 - r0fSinB) + b2 * r0fSinB);
                                        g5 = (int)(g3 * (1 - r0fSinG) + g2 * r0fSinG);
                                        r5 = (int)(r3 * (1 - r0fSinR) + r2 * r0fSinR);
                                        a5 = (int)(a3 * (1 - r0fSinR) + a2 * r0fSinR);
                                
                                        // The colour side is weighted 0.5 and the source side 1.5,
                                        // so near radius1 the ray brightens the source up to 1.5
                                        // times before clamping. Alpha keeps the plain mix.
                                        bPre = (int)(b5 * (1 - r0f) * 0.5 + b1 * r0f * 1.5);
                                        gPre = (int)(g5 * (1 - r0f) * 0.5 + g1 * r0f * 1.5);
                                        rPre = (int)(r5 * (1 - r0f) * 0.5 + r1 * r0f * 1.5);
                                        aPre = (int)(a5 * (1 - r0f) + a1 * r0f);
                                    }
                                }
                            }
                            
                            if (r <= radius2)
                            {
                                // Band-narrowing divisor that grows with r². With width = 2,
                                // radius0 = 14 and r = 20 it is 400 / 42 → 9, so width2 = (56 × 2
                                // − 20) / 9 → 10 px for radius2 = 56. A zero result is raised to 1
                                // so the next division stays finite.
                                int rScale = (int)(r * r / ((width + 1) * radius0));
                                if (rScale == 0)
                                {
                                    rScale = 1;
                                }
                                int width2 = (int)((radius2 * width - r) / rScale);
                                if ((v >= ts * u - width2 && v <= ts * u + width2) ||
                                    (v >= ts * -u - width2 && v <= ts * -u + width2) || 
                                    ((u >= -width2 && u <= width2)))  //lines y = ax
                                {
                                    b5 = (int)(b3 * (1 - r0fSinB) + b2 * r0fSinB);
                                    g5 = (int)(g3 * (1 - r0fSinG) + g2 * r0fSinG);
                                    r5 = (int)(r3 * (1 - r0fSinR) + r2 * r0fSinR);
                                    a5 = a3;
                                
                                    // The 0.8 and 1.2 weights tilt this layer toward the source,
                                    // brightening it by up to 1.2 times.
                                    bPre = (int)(b5 * (1 - r0fMiddle) * 0.8 + b1 * r0fMiddle * 1.2);
                                    gPre = (int)(g5 * (1 - r0fMiddle) * 0.8 + g1 * r0fMiddle * 1.2);
                                    rPre = (int)(r5 * (1 - r0fMiddle) * 0.8 + r1 * r0fMiddle * 1.2);
                                    aPre = (int)(a5 * (1 - r0fMiddle) + a1 * r0fMiddle);
                                }
                            }
                            
                            break;
                        }

                        //Saturn
                        
                        case 5:
                        {
                            // Ring weight runs from 0 at radius2 to 1 at radius3. The planet
                            // weight uses the circular distance rRound: 0 at the centre, 1 at
                            // radius1.
                            double r0f5d16 = (double)(r - radius2) / (radius3 - radius2);
                            double r0f9d5 = (double)rRound / radius1;
                            
                            // Keeps the ring's inner edge at or beyond the planet's radius.
                            if (radius2 < radius1)
                            {
                                radius2 = radius1;
                            }
                            
                            if (Amount3 < 0)
                            {
                                // Ring bands run from primary at radius2 to tint at radius3. r %
                                // (width + 1) skips every (width + 1)th radius, so width 2 leaves
                                // a gap wherever r is a multiple of 3; width ≥ 0 keeps the divisor
                                // at least 1. This half (v > 0) is drawn before the planet, so the
                                // planet hides it.
                                if (v > 0 && r >= radius2 && r <= radius3 && r % (int)(width + 1) > 0)
                                {
                                    bPre = (int)(b4 * (1 - r0f5d16) + b2 * r0f5d16);
                                    gPre = (int)(g4 * (1 - r0f5d16) + g2 * r0f5d16);
                                    rPre = (int)(r4 * (1 - r0f5d16) + r2 * r0f5d16);
                                    aPre = (int)(a4 * (1 - r0f5d16) + a2 * r0f5d16);
                                }
                                
                                // Planet: secondary colour at the centre shading to primary at
                                // radius1. It stays circular even when Amount3 makes the ring
                                // elliptical.
                                if (rRound <= radius1)
                                {
                                    bPre = (int)(b3 * (1 - r0f9d5) + b4 * r0f9d5);
                                    gPre = (int)(g3 * (1 - r0f9d5) + g4 * r0f9d5);
                                    rPre = (int)(r3 * (1 - r0f9d5) + r4 * r0f9d5);
                                    aPre = (int)(a3 * (1 - r0f9d5) + a4 * r0f9d5);
                                }
                                
                                // The other half of the ring (v ≤ 0) is drawn after the planet, so
                                // it passes in front of it.
                                if (v <= 0 && r >= radius2 && r <= radius3 && r % (int)(width + 1) > 0)
                                {
                                    bPre = (int)(b4 * (1 - r0f5d16) + b2 * r0f5d16);
                                    gPre = (int)(g4 * (1 - r0f5d16) + g2 * r0f5d16);
                                    rPre = (int)(r4 * (1 - r0f5d16) + r2 * r0f5d16);
                                    aPre = (int)(a4 * (1 - r0f5d16) + a2 * r0f5d16);
                                }
                            }

                            // With Amount3 ≥ 0 the back and front halves are split by the sign of
                            // u instead of v, in the same drawing order.
                            if (Amount3 >= 0)
                            {
                                if (u > 0 && r >= radius2 && r <= radius3 && r % (int)(width + 1) > 0)
                                {
                                    bPre = (int)(b4 * (1 - r0f5d16) + b2 * r0f5d16);
                                    gPre = (int)(g4 * (1 - r0f5d16) + g2 * r0f5d16);
                                    rPre = (int)(r4 * (1 - r0f5d16) + r2 * r0f5d16);
                                    aPre = (int)(a4 * (1 - r0f5d16) + a2 * r0f5d16);
                                }
                                
                                if (rRound <= radius1)
                                {
                                    bPre = (int)(b3 * (1 - r0f9d5) + b4 * r0f9d5);
                                    gPre = (int)(g3 * (1 - r0f9d5) + g4 * r0f9d5);
                                    rPre = (int)(r3 * (1 - r0f9d5) + r4 * r0f9d5);
                                    aPre = (int)(a3 * (1 - r0f9d5) + a4 * r0f9d5);
                                }

                                if (u <= 0 && r >= radius2 && r <= radius3 && r % (int)(width + 1) > 0)
                                {
                                    bPre = (int)(b4 * (1 - r0f5d16) + b2 * r0f5d16);
                                    gPre = (int)(g4 * (1 - r0f5d16) + g2 * r0f5d16);
                                    rPre = (int)(r4 * (1 - r0f5d16) + r2 * r0f5d16);
                                    aPre = (int)(a4 * (1 - r0f5d16) + a2 * r0f5d16);
                                }
                            }
                            
                            break;
                        }
                        
                        //TNT
                        
                        case 6:
                        {
                            // TNT: thirteen rays with half-width 1° per unit width, tested on cosh
                            // of the slopes.
                            rays = 13;
                            barwidth = fulltheta / rays;
                            rainbowspace = width * Math.PI / 180;
                            // cosh is even, so a slope and its negative give the same value, which
                            // makes the ray test symmetric across the u axis.
                            double vOrientCosh = Math.Cosh(vOrient);
                            double vOrientInvCosh = Math.Cosh(vOrientInv);
                            {
                                if (r <= radius2)
                                {
                                    for (int count = 0; count < rays; count++)
                                    {
                                        if ((vOrientCosh >= Math.Cosh(count * barwidth - rainbowspace) && vOrientCosh <= Math.Cosh(count * barwidth + rainbowspace)) ||   //lines y = ax
                                            (vOrientInvCosh >= Math.Cosh(count * barwidth - rainbowspace) && vOrientInvCosh <= Math.Cosh(count * barwidth + rainbowspace)))   //lines x = ay
                                        
                                        {

                                            b5 = (int)(b3 * (1 - r0fSinB) + b2 * r0fSinB);
                                            g5 = (int)(g3 * (1 - r0fSinG) + g2 * r0fSinG);
                                            r5 = (int)(r3 * (1 - r0fSinR) + r2 * r0fSinR);
                                            a5 = a3;

                                            bPre = (int)(b5 * (1 - r0fMiddle) + b1 * r0fMiddle);
                                            gPre = (int)(g5 * (1 - r0fMiddle) + g1 * r0fMiddle);
                                            rPre = (int)(r5 * (1 - r0fMiddle) + r1 * r0fMiddle);
                                            aPre = (int)(a5 * (1 - r0fMiddle) + a1 * r0fMiddle);
                                        }
                                    }
                                }
                                
                                // Spikes centred on multiples of π/2 in the folded angle, each
                                // reaching out to radius3 and fading toward its edges.
                                for (int count = 0; count <= 4; count++)
                                {
                                    // Atan2(|v|, u) folds the lower half onto the upper, giving
                                    // 0..π, so each band is mirrored across the u axis.
                                    double vOrientInv1 = Math.Atan2(Math.Abs(v), u); 
                                    rainbowspace = width * Math.PI / 20;
                                    double rainbowspaceS = rainbowspace * 0.25;   

                                    // Distance from the band centre in units of its half-width: 0
                                    // on the centre line, 1 at the edge. With width = 2,
                                    // rainbowspaceS = π/40 (4.5°), so a pixel 2.25° off centre
                                    // gets 0.5.
                                    double line = Math.Abs((vOrientInv1 - quartertheta * count) / rainbowspaceS);

                                    if (r <= radius3 && vOrientInv1 >= count * quartertheta - rainbowspaceS && vOrientInv1 <= count * quartertheta + rainbowspaceS)
                                    {
                                        {
                                            b5 = (int)(b3 * (1 - r0fSinB) + b2 * r0fSinB);
                                            g5 = (int)(g3 * (1 - r0fSinG) + g2 * r0fSinG);
                                            r5 = (int)(r3 * (1 - r0fSinR) + r2 * r0fSinR);
                                            a5 = (int)(a3 * (1 - r0fSinR) + a2 * r0fSinR);

                                            b6 = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                            g6 = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                            r6 = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                            a6 = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                            
                                            // Mixes source and colour by that distance, so the
                                            // spike is full colour on its centre line and plain
                                            // source at its edge.
                                            bPre = (int)(b1 * line + b6 * (1 - line));
                                            gPre = (int)(g1 * line + g6 * (1 - line));
                                            rPre = (int)(r1 * line + r6 * (1 - line));
                                            aPre = (int)(a1 * line + a6 * (1 - line));
                                        }
                                    }
                                }
                            }
                            
                            break;
                        }

                        //hard hex sun
                        
                        case 7:
                        {
                            
                            if (r <= radius1)
                            {
                                // When radius3 is below radius1, r0fOuter would exceed 1 inside
                                // this disc, so the inner weight is used instead for this pixel.
                                if (radius3 < radius1)
                                {
                                    r0fOuter = r0f; 
                                }
                                
                                b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);
                                
                                bPre = (int)(b5 * (1 - r0f) + b1 * r0f);
                                gPre = (int)(g5 * (1 - r0f) + g1 * r0f);
                                rPre = (int)(r5 * (1 - r0f) + r1 * r0f);
                                aPre = (int)(a5 * (1 - r0f) + a1 * r0f);
                            }
                            
                            if (r <= radius3)
                            {
                                rainbowspace = seventysecondtheta * width;
                                // Six spokes 60° apart. Each test accepts only the sign of u or v
                                // that makes its interval non-empty, so the first four give 30°,
                                // 150°, 330° and 210°, and the last two give 90° and 270°.
                                // rainbowspace is width × 5°, so at width 2 the 30° spoke spans
                                // 20° to 40°.
                                if ((v >= Math.Tan(twelftheta - rainbowspace) * u && v <= Math.Tan(twelftheta + rainbowspace) * u) || 
                                    (-v <= Math.Tan(twelftheta - rainbowspace) * u && -v >= Math.Tan(twelftheta + rainbowspace) * u) ||
                                    (v >= Math.Tan(-twelftheta - rainbowspace) * u && v <= Math.Tan(-twelftheta + rainbowspace) * u) || 
                                    (-v <= Math.Tan(-twelftheta - rainbowspace) * u && -v >= Math.Tan(-twelftheta + rainbowspace) * u) ||
                                    (u >= Math.Tan(-rainbowspace) * v && u <= Math.Tan(rainbowspace) * v) || 
                                    (-u <= Math.Tan(-rainbowspace) * v && -u >= Math.Tan(rainbowspace) * v))
                                {
                                    b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                    g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                    r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                    a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);

                                    bPre = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                    gPre = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                    rPre = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                    aPre = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                }
                            }
                            
                            // 37 thin rays inside radius1 (0.25° per unit width), blended onto the
                            // layered bPre rather than the source.
                            if (r <= radius1)
                            {
                                rays = 37;
                                barwidth = fulltheta / rays;
                                rainbowspace = width * Math.PI / 720;
                                for (int count = 0; count < rays; count++)
                                {
                                    if ((vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)) || (vOrientInv >= Math.Tan(count * barwidth - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth + rainbowspace)))  //lines 
                                    {
                                        b5 = (int)(b3 * (1 - r0f) + b2 * r0f);
                                        g5 = (int)(g3 * (1 - r0f) + g2 * r0f);
                                        r5 = (int)(r3 * (1 - r0f) + r2 * r0f);
                                        a5 = (int)(a3 * (1 - r0f) + a2 * r0f);
                                        
                                        bPre = (int)(b5 * (1 - r0f) + bPre * r0f);
                                        gPre = (int)(g5 * (1 - r0f) + gPre * r0f);
                                        rPre = (int)(r5 * (1 - r0f) + rPre * r0f);
                                        aPre = (int)(a5 * (1 - r0f) + aPre * r0f);
                                    }
                                }
                            }
                            
                            // Three rays tested on slope only, so each one is a full line, and the
                            // three lines make spokes every 60° starting at 0°. rainbowspace is 3°
                            // per unit width.
                            if (r <= radius2)
                            {
                                rays = 3;
                                barwidth = fulltheta / rays;
                                rainbowspace = width * Math.PI / 60;
                                for (int count = 0; count < rays; count++)
                                {
                                    if ((vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)))  //lines 
                                    {
                                        b5 = (int)(b3 * (1 - r0fMiddle) + b2 * r0fMiddle);
                                        g5 = (int)(g3 * (1 - r0fMiddle) + g2 * r0fMiddle);
                                        r5 = (int)(r3 * (1 - r0fMiddle) + r2 * r0fMiddle);
                                        a5 = (int)(a3 * (1 - r0fMiddle) + a2 * r0fMiddle);
                                        
                                        bPre = (int)(b5 * (1 - r0fMiddle) + bPre * r0fMiddle);
                                        gPre = (int)(g5 * (1 - r0fMiddle) + gPre * r0fMiddle);
                                        rPre = (int)(r5 * (1 - r0fMiddle) + rPre * r0fMiddle);
                                        aPre = (int)(a5 * (1 - r0fMiddle) + aPre * r0fMiddle);
                                    }
                                }
                            }
                            
                            
                            break;
                        }
                        
                        //6 way mist
                        
                        case 8:
                        {
                            // Counts centre bands at π/6 + count·π/3 in the folded angle 0..π. The
                            // centres inside that range, 30°, 90° and 150°, are mirrored by the
                            // fold to give six arms 60° apart.
                            for (int count = -1; count <= 3; count++)
                            {
                                double vOrientInv1 = Math.Atan2(Math.Abs(v), u);
                                rainbowspace = width * Math.PI / 20;
                                double rainbowspaceH = rainbowspace * 0.5;
                                double rainbowspaceS = rainbowspace * 0.25;
                                
                                // Offsets are measured against three half-widths: the full
                                // rainbowspace (18° at width 2) for the radius1 layer, half for
                                // radius2 and a quarter for radius3, so the arms get thinner
                                // further out.
                                double line = Math.Abs((vOrientInv1 - twelftheta - sixththeta * count) / rainbowspace);
                                double line1 = Math.Abs((vOrientInv1 - twelftheta - sixththeta * count) / rainbowspaceH);
                                double line2 = Math.Abs((vOrientInv1 - twelftheta - sixththeta * count) / rainbowspaceS);

                                // Outer layer: the narrowest band, out to radius3. It is built
                                // from the source and replaces bPre by line2, with full colour on
                                // the centre line.
                                if (r <= radius3 && vOrientInv1 >= count * sixththeta + twelftheta - rainbowspaceS && vOrientInv1 <= count * sixththeta + twelftheta + rainbowspaceS)
                                
                                {
                                        b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                        g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                        r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                        a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);

                                        b6 = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                        g6 = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                        r6 = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                        a6 = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                        
                                        bPre = (int)(b1 * line2 + b6 * (1 - line2));
                                        gPre = (int)(g1 * line2 + g6 * (1 - line2));
                                        rPre = (int)(r1 * line2 + r6 * (1 - line2));
                                        aPre = (int)(a1 * line2 + a6 * (1 - line2));
                                }
                                // Middle layer, blended onto the current bPre. b6 fades the colour
                                // toward bPre by r0fMiddle, then line1 mixes bPre back in toward
                                // the band edge.
                                if (r <= radius2 && vOrientInv1 >= count * sixththeta + twelftheta - rainbowspaceH && vOrientInv1 <= count * sixththeta + twelftheta + rainbowspaceH)
                                
                                {   
                                        b5 = (int)(b3 * (1 - r0fMiddle) + b2 * r0fMiddle);
                                        g5 = (int)(g3 * (1 - r0fMiddle) + g2 * r0fMiddle);
                                        r5 = (int)(r3 * (1 - r0fMiddle) + r2 * r0fMiddle);
                                        a5 = (int)(a3 * (1 - r0fMiddle) + a2 * r0fMiddle);

                                        b6 = (int)(b5 * (1 - r0fMiddle) + bPre * r0fMiddle);
                                        g6 = (int)(g5 * (1 - r0fMiddle) + gPre * r0fMiddle);
                                        r6 = (int)(r5 * (1 - r0fMiddle) + rPre * r0fMiddle);
                                        a6 = (int)(a5 * (1 - r0fMiddle) + aPre * r0fMiddle);

                                        bPre = (int)(bPre * line1 + b6 * (1 - line1));
                                        gPre = (int)(gPre * line1 + g6 * (1 - line1));
                                        rPre = (int)(rPre * line1 + r6 * (1 - line1));
                                        aPre = (int)(aPre * line1 + a6 * (1 - line1));
                                }
                                // Inner layer: the widest band, inside radius1, blended the same
                                // way with r0f and line.
                                if (r <= radius1 && vOrientInv1 >= count * sixththeta + twelftheta - rainbowspace && vOrientInv1 <= count * sixththeta + twelftheta + rainbowspace)
                                
                                {
                                        b5 = (int)(b3 * (1 - r0f) + b2 * r0f);
                                        g5 = (int)(g3 * (1 - r0f) + g2 * r0f);
                                        r5 = (int)(r3 * (1 - r0f) + r2 * r0f);
                                        a5 = (int)(a3 * (1 - r0f) + a2 * r0f);

                                        b6 = (int)(b5 * (1 - r0f) + bPre * r0f);
                                        g6 = (int)(g5 * (1 - r0f) + gPre * r0f);
                                        r6 = (int)(r5 * (1 - r0f) + rPre * r0f);
                                        a6 = (int)(a5 * (1 - r0f) + aPre * r0f);
                                        
                                        bPre = (int)(bPre * line + b6 * (1 - line));
                                        gPre = (int)(gPre * line + g6 * (1 - line));
                                        rPre = (int)(rPre * line + r6 * (1 - line));
                                        aPre = (int)(aPre * line + a6 * (1 - line));
                                }
                            }
                            
                            // Central glow inside radius1 / 3, blended onto all the arms. r0f3
                            // runs from 0 at the centre to about 1 at its edge.
                            if (r <= radius1 / 3)
                            {
                                b5 = (int)(b3 * (1 - r0f) + b2 * r0f);
                                g5 = (int)(g3 * (1 - r0f) + g2 * r0f);
                                r5 = (int)(r3 * (1 - r0f) + r2 * r0f);
                                a5 = (int)(a3 * (1 - r0f) + a2 * r0f);
                                
                                bPre = (int)(b5 * (1 - r0f3) + bPre * r0f3);
                                gPre = (int)(g5 * (1 - r0f3) + gPre * r0f3);
                                rPre = (int)(r5 * (1 - r0f3) + rPre * r0f3);
                                aPre = (int)(a5 * (1 - r0f3) + aPre * r0f3);
                            }
                            
                            break;
                        }
                        
                        //Venus
                        
                        case 9:
                        {
                            // Counts −2..2 centre bands at 18° + count·72°. The folded angle
                            // atan2(v, |u|) covers −90°..90° and mirrors the left half onto the
                            // right, so the in-range centres −54°, 18° and 90°, with their
                            // mirrors, give five arms 72° apart.
                            for (int count = -2; count < 3; count++)
                            {
                                double vOrientInv1 = Math.Atan2(v, Math.Abs(u)); 
                                rainbowspace = width * Math.PI / 180;
                                // Offset in units of the half-width width × 1°: 0 on the arm's
                                // centre line and 1 at its edge.
                                double line = Math.Abs((vOrientInv1 - twentieththeta - fifththeta * count) / rainbowspace);

                                // Thin straight arms out to radius3, full colour on the centre
                                // line and fading to source at the edge; they replace bPre.
                                if (r <= radius3 && vOrientInv1 >= count * fifththeta + twentieththeta - rainbowspace && vOrientInv1 <= count * fifththeta + twentieththeta + rainbowspace)
                                
                                {       
                                        b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                        g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                        r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                        a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);

                                        b6 = (int)(b5 * (1 - r0fOuter) + b1 * r0fOuter);
                                        g6 = (int)(g5 * (1 - r0fOuter) + g1 * r0fOuter);
                                        r6 = (int)(r5 * (1 - r0fOuter) + r1 * r0fOuter);
                                        a6 = (int)(a5 * (1 - r0fOuter) + a1 * r0fOuter);
                                        
                                        bPre = (int)(b1 * line + b6 * (1 - line));
                                        gPre = (int)(g1 * line + g6 * (1 - line));
                                        rPre = (int)(r1 * line + r6 * (1 - line));
                                        aPre = (int)(a1 * line + a6 * (1 - line));
                                        
                                }
                            }
                            
                            // Tapered arms inside radius2, blended onto the thin arms. At width 2
                            // and the centre, taper is 2π/9 ≈ 0.70, giving a half-width of about
                            // 0.34 radians.
                            if (r <= radius2)
                            {
                                for (int count = -2; count < 3; count++)
                                {
                                    double vOrientInv1 = Math.Atan2(v, Math.Abs(u)); 
                                    rainbowspace = width * Math.PI / 9;
                                    // Band half-width narrows toward radius2, as the cube of (1 -
                                    // r0fMiddle) * rainbowspace, so the arms come to a point.
                                    double taper = (1 - r0fMiddle) * rainbowspace;
                                    double armHalfWidth = taper * taper * taper;
                                    double armOffset = Math.Abs(vOrientInv1 - (count * fifththeta + twentieththeta));
                                    // This works out to 2 * armHalfWidth, so armFade runs from 0 on
                                    // the arm's centre line to 0.5 at its edge.
                                    double divisor = armOffset + armHalfWidth - (armOffset - armHalfWidth);
                                    double armFade = armOffset / divisor;

                                    {
                                        if (vOrientInv1 >= count * fifththeta + twentieththeta - armHalfWidth && vOrientInv1 <= count * fifththeta + twentieththeta + armHalfWidth)
                                        
                                        {
                                                b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                                g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                                r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                                a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);

                                                b6 = (int)(b5 * (1 - r0fMiddle) + bPre * r0fMiddle);
                                                g6 = (int)(g5 * (1 - r0fMiddle) + gPre * r0fMiddle);
                                                r6 = (int)(r5 * (1 - r0fMiddle) + rPre * r0fMiddle);
                                                a6 = (int)(a5 * (1 - r0fMiddle) + aPre * r0fMiddle);
                                                
                                                // Weights b6 against the current bPre. Because
                                                // armFade stays at or below 0.5 inside the band, at
                                                // least half of b6 always remains.
                                                bPre = (int)(b6 * (1 - armFade) + bPre * armFade);
                                                gPre = (int)(g6 * (1 - armFade) + gPre * armFade);
                                                rPre = (int)(r6 * (1 - armFade) + rPre * armFade);
                                                aPre = (int)(a6 * (1 - armFade) + aPre * armFade);
                                        }
                                    }
                                }
                            }
                            
                            // Central disc over the arms, as in case 7, but blended onto bPre
                            // rather than the source.
                            if (r <= radius1)
                            {
                                if (radius3 < radius1)
                                {
                                    r0fOuter = r0f;
                                }

                                b5 = (int)(b3 * (1 - r0fOuter) + b2 * r0fOuter);
                                g5 = (int)(g3 * (1 - r0fOuter) + g2 * r0fOuter);
                                r5 = (int)(r3 * (1 - r0fOuter) + r2 * r0fOuter);
                                a5 = (int)(a3 * (1 - r0fOuter) + a2 * r0fOuter);
                                
                                bPre = (int)(b5 * (1 - r0f) + bPre * r0f);
                                gPre = (int)(g5 * (1 - r0f) + gPre * r0f);
                                rPre = (int)(r5 * (1 - r0f) + rPre * r0f);
                                aPre = (int)(a5 * (1 - r0f) + aPre * r0f);
                                
                            }
                            
                            break;
                        }
                        
                        //spectrum halo
                        
                        case 10:
                        {
                            // Spectrum halo: 31 rays in the band from radius2 to radius3, with the
                            // same cosine profile as the case 1 halo but at full strength rather
                            // than one sixth.
                            if (r <= radius3 && r >= radius2)
                            {
                                rays = 31;
                                barwidth = fulltheta / rays;
                                rainbowspace = width * quartertheta / 720;
                                int rstep = radius3 - radius2;
                                double rwstep = (double)(r - radius2 - rstep / 2) / rstep;
                                double cosine = Math.Cos(rwstep * Math.PI);
                                double oneMinusCosine = 1.0 - cosine;
                                {
                                    for (int count = 0; count < rays; count++)
                                    {
                                        if ((vOrient >= Math.Tan(count * barwidth - rainbowspace) && vOrient <= Math.Tan(count * barwidth + rainbowspace)) || (vOrientInv >= Math.Tan(count * barwidth - rainbowspace) && vOrientInv <= Math.Tan(count * barwidth + rainbowspace)))  //lines 
                                        {
                                            // With a black tint the base here is grey 175, so the
                                            // ±128 sine terms span about 47..303 before clamping.
                                            int bmod = (int)(Math.Sin(r0f * fulltheta + thirdtheta) * 128) + b2;
                                            int gmod = (int)(Math.Sin(r0f * fulltheta + 0.0) * 128) + g2;
                                            int rmod = (int)(Math.Sin(r0f * fulltheta + twothirds) * 128) + r2;

                                            b5 = (int)(b3 * (1 - r0fMiddle) + bmod * r0fMiddle);
                                            g5 = (int)(g3 * (1 - r0fMiddle) + gmod * r0fMiddle);
                                            r5 = (int)(r3 * (1 - r0fMiddle) + rmod * r0fMiddle);
                                            a5 = a3;
                                        
                                            bPre = (int)((b5 * cosine + b1 * oneMinusCosine));
                                            gPre = (int)((g5 * cosine + g1 * oneMinusCosine));
                                            rPre = (int)((r5 * cosine + r1 * oneMinusCosine));
                                            aPre = (int)((a5 * cosine + a1 * oneMinusCosine));
                                        }
                                    }
                                }
                            }
                            
                            break;
                        }
                    }
                    
                    // Final mix of candidate and source by Amount11. For an untouched pixel bPre
                    // equals b1, so the value is kept up to truncation.
                    b1 = (int)(bPre * transparency + b1 * opacity);
                    g1 = (int)(gPre * transparency + g1 * opacity);
                    r1 = (int)(rPre * transparency + r1 * opacity);
                    a1 = (int)(aPre * transparency + a1 * opacity);

                    // Clamps each channel to 0..255, because sine terms, weights above 1 and
                    // extrapolated blends can leave that range.
                    CurrentPixel = ColorBgra.FromBgra(Int32Util.ClampToByte(b1), Int32Util.ClampToByte(g1), Int32Util.ClampToByte(r1), Int32Util.ClampToByte(a1));
                    // Only dst is written, so every pixel reads the untouched source whichever
                    // rectangles were drawn first.
                    dst[x, y] = CurrentPixel;
                   }
            }
        }
    }
}
