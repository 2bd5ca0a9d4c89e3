/*
 * Implements a Paint.NET render effect that fills the selection with a two-colour gradient and
 * then draws it pixel by pixel. OnCreatePropertyCollection defines fourteen settings, and
 * OnCreateConfigUI labels them and gives their controls. Before each render, OnSetRenderInfo
 * copies the chosen values into the Amount fields. OnRender seeds a per-thread random generator
 * and passes each rectangle to Render. Render rotates each pixel's offset from a movable centre,
 * turns it into a 0..1 blend factor using one of twelve shape formulas, and reshapes it with a
 * cosine or sinh curve. It then mixes the colours in RGB, interpolates hue, saturation and value,
 * or bends the channels with phase-shifted sines.
 */
using System;
using System.Collections.Generic;

using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

using System.Drawing;

namespace GradientsgaloreEffect
{
    /// <summary>
    /// Effect class that the host creates and drives through the PropertyBasedEffect overrides, in
    /// the order: properties, config UI, render info, then render calls. The Amount fields carry
    /// settings from OnSetRenderInfo to Render, and randomSeed and instanceSeed feed the dither
    /// generator.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Gradientsgalore")]
    public class GradientsgaloreEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Gradients galore";
            }
        }

        /// <summary>
        /// Bitmap(Type, string) loads a manifest resource scoped to the type's namespace, and each
        /// read of this property builds a new Bitmap.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                 return new Bitmap(typeof(GradientsgaloreEffectPlugin), "Gradients Galore.png");
            }
        }

        /// <summary>
        /// Keys that link each property to its UI control and to its value in the config token, so
        /// a name added here needs a matching property and a read in OnSetRenderInfo.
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
            Amount11,
            Amount12,
            Amount13,
            Amount14

        }

        /// <summary>
        /// Each render thread gets its own generator, so threads running OnRender in parallel never
        /// share Random state.
        /// </summary>
        [ThreadStatic]
        private static Random RandomNumber;
        /// <summary>
        /// Copied from the reseed button count in OnSetRenderInfo; changing it changes the dither
        /// pattern while other settings stay the same.
        /// </summary>
        private int randomSeed;
        private int instanceSeed;


        public GradientsgaloreEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {

            // Taken once per effect instance from the clock, so two instances with identical
            // settings still dither differently.
            instanceSeed = (int)DateTime.Now.Ticks;
        }

        /// <summary>
        /// Render compares Amount8 against these members' positions (0 to 10), so reordering or
        /// inserting members changes which colour method each choice runs.
        /// </summary>
        public enum Amount8Options
        {
            Amount8Option1,
            Amount8Option2,
            Amount8Option3,
            Amount8Option4,
            Amount8Option5,
            Amount8Option6,
            Amount8Option7,
            Amount8Option8,
            Amount8Option9,
            Amount8Option10,
            Amount8Option11,

        }

        /// <summary>
        /// Render's switch uses these positions 0 to 11 as case labels, so the declaration order
        /// must stay in step with that switch.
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
            Amount9Option11,
            Amount9Option12,

        }


        /// <summary>
        /// Gradient centre, with each component in -1..1; 0 puts it at the middle of the selection
        /// and -1 or 1 at an edge.
        /// </summary>
        private Pair<double, double> Amount1 = Pair.Create(0.0, 0.0);

        private bool Amount2 = false;

        /// <summary>
        /// The colour fields hold opaque colours only, and their transparency is kept separately in
        /// Amount4 and Amount6.
        /// </summary>
        private ColorBgra Amount3 = ColorBgra.FromBgr(0, 0, 0);

        private int Amount4 = 255;

        private ColorBgra Amount5 = ColorBgra.FromBgr(255, 255, 255);

        private int Amount6 = 255;

        private bool Amount7 = false;

        /// <summary>
        /// Index into Amount8Options; 0 to 2 blend linearly, 3 and 4 go through HSV, and 5 and up
        /// use the sine spectra.
        /// </summary>
        private byte Amount8 = 0;

        private byte Amount9 = 0;

        /// <summary>
        /// Added to the blend factor before clamping, which moves the boundary between the two
        /// colours.
        /// </summary>
        private double Amount10 = 0.0;

        private double Amount11 = 0.0;

        private bool Amount12 = false;

        /// <summary>
        /// Maximum pixel offset used for dithering; 0 turns dithering off.
        /// </summary>
        private int Amount13 = 0;

        private byte Amount14 = 0;


        protected override PropertyCollection OnCreatePropertyCollection()
        {

            List<Property> props = new List<Property>();

            // Both axes range from -1 to 1, which matches the scaling by the selection's half
            // sizes in Render.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));

            props.Add(new BooleanProperty(PropertyNames.Amount2, false));

            // Colours are stored as 24-bit ints with the alpha removed, starting from the
            // palette's primary and secondary colours; their transparency gets its own 0..255
            // slider.
            props.Add(new Int32Property(PropertyNames.Amount3, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0x000000, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount4, 255, 0, 255));

            props.Add(new Int32Property(PropertyNames.Amount5, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255)), 0x000000, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount6, 255, 0, 255));

            props.Add(new BooleanProperty(PropertyNames.Amount7, false));

            // The third argument is false, so the list is shown as a drop-down rather than as
            // radio buttons.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount8Options>(PropertyNames.Amount8, Amount8Options.Amount8Option1, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount9Options>(PropertyNames.Amount9, Amount9Options.Amount9Option1, false));

            props.Add(new DoubleProperty(PropertyNames.Amount10, Amount10, -1, 1));
            // Angle in degrees; Render converts it to radians.
            props.Add(new DoubleProperty(PropertyNames.Amount11, Amount11, -90, 90));

            props.Add(new BooleanProperty(PropertyNames.Amount12, false));
            props.Add(new Int32Property(PropertyNames.Amount13, 0, 0, 50));
            // Becomes the dither seed, with its range limited to what fits in a byte.
            props.Add(new Int32Property(PropertyNames.Amount14, 0, 0, 255));

            return new PropertyCollection(props);
        }


        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Begins from the default controls for every property, then overrides labels, steps
            // and control types below.
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "centre of gradient");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            Surface sourceSurface = this.EnvironmentParameters.SourceSurface;
            // The aliased bitmap shows the source surface behind the centre picker, so the centre
            // can be placed on the image.
            Bitmap sourceImage = sourceSurface.CreateAliasedBitmap();

            ImageResource propImage = ImageResource.FromImage(sourceImage);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, propImage);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "use source instead of primary color");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Primary color");
            configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "color 1 transparency");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Secondary color");
            configUI.SetPropertyControlType(PropertyNames.Amount5, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "color 2 transparency");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "swap colors");



            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "method of graduation");
            // The drop-down entries get their display text here, and each text belongs to the enum
            // member at the same position that Render tests.
            PropertyControlInfo Amount8Control = configUI.FindControlForPropertyName(PropertyNames.Amount8);
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option1, "linear direct");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option2, "cosine direct");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option3, "sinh direct");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option4, "clockwise rainbow (HSV) - thanks 'Alex Example'!");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option5, "anti-clockwise rainbow (HSV)");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option6, "BGR spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option7, "BRG spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option8, "GRB spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option9, "GBR spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option10, "RBG spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option11, "RGB spectrum");


            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "shape of graduation");
            PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option1, "1 into 2");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option2, "1 into 2 into 1");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option3, "small circle(secondary color middle)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option4, "big circle");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option5, "ellipse");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option6, "'squirkle' (exp 2.5)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option7, "round rect/diag cross - (squirkle exp 10)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option8, "cross/constricted diamond - (squirkle exp 0.5)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option9, "diamond - (squirkle exp 1)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option10, "rectangle");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option11, "small square");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option12, "big square");


            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "expand / contract");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.Description, "on object only");

            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, "Dither amount");
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, String.Empty);
            // An increment button raises the property's value on each press; OnSetRenderInfo turns
            // that count into a new random seed.
            configUI.SetPropertyControlType(PropertyNames.Amount14, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.ButtonText, "Dither reseed");


            return configUI;
        }


        /// <summary>
        /// Runs before rendering whenever the settings change and copies every token value into a
        /// field, because Render reads only the fields.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = ((DoubleVectorProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount2)).Value;
            Amount3 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value);
            Amount4 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;
            Amount5 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value);
            Amount6 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value;
            Amount7 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount7)).Value;
            // Choice properties hold the enum value, so it goes through int to get its position,
            // and that position is what Render compares.
            Amount8 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount8)).Value;
            Amount9 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount9)).Value;
            Amount10 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount10)).Value;
            Amount11 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount11)).Value;
            Amount12 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount12)).Value;
            Amount13 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount13)).Value;
            Amount14 = (byte)((Int32Property)newToken.GetProperty(PropertyNames.Amount14)).Value;
            // The seed follows the reseed count, so each press gives a new dither pattern and
            // returning to an earlier count brings back its pattern.
            this.randomSeed = Amount14;


            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }


        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to effect UI
            props[ControlInfoPropertyNames.WindowHelpContent].Value = "Gradients Galore (moveable)              Oct 2012 Sam Sample";
            base.OnCustomizeConfigUIWindowProperties(props);
        }



        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Returning early keeps rois[startIndex] from being read when the batch is empty.
            if (length == 0)
            {
                return;
            }
            // The generator is rebuilt for each batch from the batch's first rectangle, so a given
            // batch with the same settings always gets the same noise.
            RandomNumber = GetRandomNumberGenerator(rois, startIndex);
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Combines the instance seed, the reseed count moved 16 bits up, and the first rectangle's
        /// corner moved by 8 bits and 0 bits with XOR. Batches at different positions therefore
        /// start from different sequences.
        /// </summary>
        private Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex)
        {
            Rectangle rectangle = rois[startIndex];
            return new Random(this.instanceSeed ^ (this.randomSeed << 16) ^ (rectangle.X << 8) ^ rectangle.Y);
        }

        /// <summary>
        /// Draws one rectangle of the output. Sizes and the centre come from the selection's
        /// bounding box rather than from rect, so rectangles that share a selection form one
        /// continuous gradient.
        /// </summary>
        private void Render(PaintDotNet.Surface dst, PaintDotNet.Surface src, Rectangle rect)
        {
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            ColorBgra targetPixel;
            int b1 = Amount3.B;
            int b2 = Amount5.B;
            int g1 = Amount3.G;
            int g2 = Amount5.G;
            int r1 = Amount3.R;
            int r2 = Amount5.R;
            int a1 = Amount4;
            int a2 = Amount6;

            // Swapping exchanges colour and transparency together, so a1 and a2 always go with
            // their own colours.
            if (Amount7 == true)
            {
                b1 = Amount5.B;
                g1 = Amount5.G;
                r1 = Amount5.R;
                a1 = Amount6;


                b2 = Amount3.B;
                g2 = Amount3.G;
                r2 = Amount3.R;
                a2 = Amount4;
            }

            double graph = Amount10;

            // Converts degrees to radians; for example 90 becomes π/2.
            double degAngle = Amount11 / 180 * Math.PI;

            // Changed for every pixel; 1 means colour 1 and 0 means colour 2.
            double amount = 1.0;
            double inv = 1.0 - amount;


            double PI = System.Math.PI;


            double doublePI = 2 * PI;

            double xuv;
            double yuv;

            int height = selection.Bottom - selection.Top;
            int width = selection.Right - selection.Left;

            // Width over height, used to stretch the vertical distance so shapes fill a non-square
            // selection; for 200 by 100 it is 2.
            double xScale = (double)width / height;


            double q90 = PI / 2.0;


            // sinb equals cos(angle) and cosb equals sin(angle), so the pair gives the rotation
            // matrix used further down.
            double sina = Math.Sin(degAngle);
            double sinb = Math.Sin(q90 - degAngle);

            double cosa = Math.Cos(degAngle);
            double cosb = Math.Cos(q90 - degAngle);

            // The halving is integer division before the conversion to double, so an odd size
            // loses half a pixel; for example 101 gives 50.
            double axisWidth = width / 2;
            double axisHeight = height / 2;
            // For example, width 200 with First at 0.5 gives an offset of 150, three quarters of
            // the way across.
            double axisXoffset = (width / 2) * (1 + Amount1.First);
            double axisYoffset = (height / 2) * (1 + Amount1.Second);

            // Position of the centre along the rotated gradient axis in -1..1 units; shapes 0, 1
            // and 9 to 11 add it to their distances.
            double dynamicYoffset = (Amount1.Second) * (cosa) - (Amount1.First) * (sina);

            int axisX = (int)(selection.Left + axisXoffset);
            int axisY = (int)(selection.Top + axisYoffset);

            int x; int y;



            // Length of the selection measured along the gradient direction: height at 0 degrees
            // and width at 90. For 200 by 100 at 0 degrees it is 2 × sqrt(50²) = 100.
            double worstDiag = 2 * Math.Sqrt(cosa * axisHeight * cosa * axisHeight + sina * axisWidth * sina * axisWidth);
            // For shapes 4 to 8 this starting value is the normaliser, from the half sizes of the
            // selection whatever the centre; cases 2 and 3 overwrite it for the rest of the region.
            double worstcross = Math.Sqrt(sina * axisHeight * sina * axisHeight + cosa * axisWidth * cosa * axisWidth);

            for (y = rect.Top; y < rect.Bottom; ++y)
            {
                for (x = rect.Left; x < rect.Right; ++x)
                {

                    // Y is negated so that upward is positive, which puts the larger values of the
                    // linear shape at the top.
                    int adjX = x - axisX;
                    int adjY = -(y - axisY);

                    // Rotates the offset: yuv is the distance along the gradient direction and xuv
                    // the distance across it; at angle 0, yuv = adjY and xuv ≈ adjX.
                    xuv = adjX * cosa + -adjY * cosb;
                    yuv = adjX * sina + adjY * sinb;

                    // The dither moves the rotated and the unrotated coordinates by the same
                    // random amounts, and Next's upper bound is exclusive, so offsets run from
                    // -Amount13 to Amount13 - 1.
                    if (Amount13 > 0)
                    {
                        // Calls Next a varying number of times and discards the results, so the
                        // draws used for the offsets below come from a shifted position in the
                        // sequence.
                        for (int i = 0; i < RandomNumber.Next(20); i++) ;
                        int randomVariable1 = RandomNumber.Next(-Amount13, Amount13);
                        xuv += randomVariable1;
                        int randomVariable2 = RandomNumber.Next(-Amount13, Amount13);
                        yuv += randomVariable2;
                        adjX += randomVariable1;
                        adjY += randomVariable2;

                    }

                    double plusX = Math.Abs(xuv);
                    double plusY = Math.Abs(yuv);

                    // The source pixel is read for every pixel because the use-source option, the
                    // HSV branch and the object-only option all use it.
                    targetPixel = src[x, y];
                    int src_b = targetPixel.B;
                    int src_g = targetPixel.G;
                    int src_r = targetPixel.R;
                    int src_a = targetPixel.A;

                    // With use-source on, the source pixel replaces colour 1, or colour 2 when
                    // swapped, for this pixel only; the next pixel overwrites it again.
                    if (Amount2 && Amount7 == false)
                    {
                        b1 = src_b;
                        g1 = src_g;
                        r1 = src_r;
                        a1 = src_a;
                    }
                    if (Amount2 && Amount7 == true)
                    {
                        b2 = src_b;
                        g2 = src_g;
                        r2 = src_r;
                        a2 = src_a;
                    }

                    // Each case gives a raw blend factor, and clamping below limits it to 0..1.
                    // The traces that follow assume a 200 by 100 selection, angle 0, centre in the
                    // middle and expand at 0.
                    switch (Amount9)
                    {
                        case 0:
                            // Linear: at the top edge yuv = 50 gives (50 + 50) / 100 = 1, so
                            // colour 1 is at the top; the bottom edge gives 0, colour 2.
                            amount = graph + ((yuv + worstDiag / 2) / worstDiag + dynamicYoffset);
                            break;
                        case 1:
                            // Mirrored linear: colour 2 runs along the centre line and reaches
                            // colour 1 at both edges, where |yuv| = 50 gives 1.
                            amount = graph + (plusY + dynamicYoffset) * 2 / worstDiag;
                            break;
                        case 2:
                            // The check flips xScale at most once, because after the flip the
                            // condition is false, so every later pixel in this call uses the same
                            // value at or above 1.
                            if (xScale < 1)
                            { xScale = 1 / xScale; }
                            // Integer halves: sqrt(50² + 100²) / 2 ≈ 55.9. Cases 2 and 3 use the
                            // unrotated offsets, so the angle has no effect on them.
                            worstcross = Math.Sqrt((height / 2) * (height / 2) + (width / 2) * (width / 2)) / 2;
                            double Round = Math.Pow((Math.Pow(adjX, 2) + Math.Pow(adjY, 2)) * (xScale), (0.5));
                            // With xScale 2, amount reaches 1 at a radius of about 55.9 / √2 ≈
                            // 39.5 pixels.
                            amount = graph + Round / worstcross;
                            break;
                        case 3:
                            // Here xScale ends up at 1 or below; for 0.5 the circle reaches 1 at
                            // about 55.9 / √0.5 ≈ 79 pixels, twice the radius of case 2.
                            if (xScale > 1)
                            { xScale = 1 / xScale; }
                            worstcross = Math.Sqrt((height / 2) * (height / 2) + (width / 2) * (width / 2)) / 2;
                            double ConstrictedRound = Math.Pow((Math.Pow(adjX, 2) + Math.Pow(adjY, 2)) * (xScale), (0.5));
                            amount = graph + ConstrictedRound / worstcross;
                            break;
                        case 4:
                            // Euclidean distance with the across-axis stretched by xScale;
                            // worstcross at angle 0 is w/2 = 100, so amount is 1 at plusX = 100 or
                            // plusY = 50, an ellipse touching the selection's sides.
                            double square = Math.Pow(Math.Pow(plusX, 2) + Math.Pow(plusY * (xScale), 2), 0.5);
                            amount = graph + square / worstcross;
                            break;
                        case 5:
                            // The same measure with exponent 2.5, which gives a boxier curve
                            // between the ellipse and a rectangle.
                            double squirkle = Math.Pow(Math.Pow(plusX, 2.5) + Math.Pow(plusY * (xScale), 2.5), (0.4));
                            amount = graph + squirkle / worstcross;
                            break;
                        case 6:
                            // Exponent 10 comes close to the largest of the two distances, so the
                            // contours are nearly rectangles.
                            double alternative = Math.Pow((Math.Pow((plusX), 10) + Math.Pow(plusY * (xScale), 10)), 0.1);
                            amount = graph + alternative / worstcross;
                            break;
                        case 7:
                            // Exponent 0.5 pinches the contours inwards. This case multiplies by
                            // (1 + graph) instead of adding it, so the expand slider scales the
                            // distance.
                            double superRect = Math.Pow((Math.Pow((plusX), 0.5) + Math.Pow(plusY * (xScale), 0.5)), 2);
                            amount = (1 + graph) * (superRect / worstcross);
                            break;
                        case 8:
                            // Sum of the distances, which gives diamond-shaped contours.
                            double cross = (plusX + plusY * (xScale));
                            amount = graph + cross / worstcross;
                            break;
                        case 9:
                            // Each axis is scaled to reach 2 at its edge and the larger value is
                            // halved by xScale: |yuv| = 50 gives 50 × 2 × 2 / 100 = 2 and then 1,
                            // and |xuv| = 100 gives 2 and then 1, so the rectangle matches the
                            // selection.
                            double diag = graph + (plusY + dynamicYoffset) * 2 * (xScale) / worstDiag;
                            double Cross = graph + (plusX + dynamicYoffset) * 2 / worstDiag;
                            amount = Math.Max(diag, Cross) / (xScale);
                            break;
                        case 10:
                            // The flip makes xScale at least 1 here as well, so the results do not
                            // depend on whether the selection is wide or tall.
                            if (xScale < 1)
                            { xScale = 1 / xScale; }
                            double Diag = (plusY + dynamicYoffset) * 2 * (xScale) / worstDiag;
                            double bigCross = (plusX + dynamicYoffset) * 2 / worstDiag;
                            // The result is 1 where the larger term equals xScale / 2; with the
                            // numbers above that is |yuv| = 25 or |xuv| = 25, a square with a half
                            // side of 25.
                            amount = graph + Math.Max(Diag, bigCross * (xScale)) / (xScale) * 2;
                            break;
                        case 11:
                            if (xScale < 1)
                            { xScale = 1 / xScale; }
                            double smallDiag = (plusY + dynamicYoffset) * 2 * (xScale) / worstDiag;
                            double smallCross = (plusX + dynamicYoffset) * 2 / worstDiag;
                            // The result is 1 when |xuv| = 100 or |yuv| = 100, a square with a
                            // half side of 100.
                            amount = graph + Math.Max(smallCross, smallDiag / (xScale)) / (xScale);
                            break;

                    }

                    //additional graph on/off switches
                    // The cosine is periodic, so amount is held to 0..1 before it.
                    if (Amount8 == 1) { amount = 0.5 - Math.Cos(Math.Min(Math.Max(amount, 0), 1) * PI) / 2; }


                    // sinh(0.881373587) is about 1, so 0 and 1 keep their values while values in
                    // between are bent along the sinh curve; negative values stay negative until
                    // clamped.
                    if (Amount8 == 2)
                    {
                        double sinhConstant = 0.881373587;
                        amount = Math.Sinh(amount * sinhConstant);
                    }

                    // Every colour method below expects amount and inv in 0..1, so the clamp runs
                    // after the curve has been applied.
                    if (amount > 1) { amount = 1; };
                    if (amount < 0) { amount = 0; };
                    inv = 1.0 - amount;


                    //straight colour gradient, 
                    if (Amount8 < 3)
                    {
                        // At amount 1 the pixel is colour 1 (b1 and the others), and at 0 it is
                        // colour 2.
                        src_b = (int)(b1 * amount + b2 * inv);
                        // Truncates toward zero, so for example 127.9 becomes 127.
                        src_g = (int)(g1 * amount + g2 * inv);
                        src_r = (int)(r1 * amount + r2 * inv);
                        src_a = (int)(a1 * amount + a2 * inv);
                    }

                    //HSV rainbows
                    if (Amount8 >= 3)
                    {
                        // HsvColor uses hue in degrees and saturation and value as percentages,
                        // which is why these values are limited to 0..360 and 0..100 below.
                        int hue = 0;
                        int saturation = 100;
                        int value = 50;
                        // The HSV branch reads colours from Amount3 and Amount5 directly; only the
                        // transparency comes from the a1 and a2 values swapped earlier.
                        System.Drawing.Color colourA = Amount3.ToColor();
                        // Swap and use-source give four combinations; when both are set, the last
                        // test overrides the two before it.
                        System.Drawing.Color colourB = Amount5.ToColor();
                        if (Amount7)
                        {
                            colourA = Amount5.ToColor();
                            colourB = Amount3.ToColor();
                        }
                        if (Amount2)
                        {
                            colourA = targetPixel.ToColor();
                            colourB = Amount5.ToColor();
                        }
                        if (Amount2 && Amount7)
                        {
                            colourA = Amount5.ToColor();
                            colourB = targetPixel.ToColor();
                        }
                        // The HSV values are computed for the spectrum methods too, where only the
                        // alpha from this branch is kept.
                        PaintDotNet.HsvColor hsvA = PaintDotNet.HsvColor.FromColor(colourA);
                        int hueA = hsvA.Hue;
                        int saturationA = hsvA.Saturation;
                        int valueA = hsvA.Value;
                        PaintDotNet.HsvColor hsvB = PaintDotNet.HsvColor.FromColor(colourB);
                        int hueB = hsvB.Hue;
                        int saturationB = hsvB.Saturation;
                        int valueB = hsvB.Value;
                        int hueC = hueB - hueA;

                        int saturationC = saturationB - saturationA;
                        int valueC = valueB - valueA;
                        // Moving hueB up by 360 makes the hue increase from A to B. For A = 300
                        // and B = 60, hueB becomes 420 and hueC 120; amount 0 (inv 1) gives 420,
                        // which wraps to 60.
                        if (Amount8 == 3) //clockwise rainbow
                        {
                            if (hueB < hueA) { hueB = hueB + 360; }
                            hueC = hueB - hueA;
                            hue = hueA + (int)(inv * hueC);
                        }
                        // The mirror image: for A = 60 and B = 300, hueA becomes 420 and hueC
                        // -120, so the hue drops from 420 toward 300 as inv rises.
                        if (Amount8 == 4) //anti-clockwise rainbow
                        {
                            if (hueB > hueA) { hueA = hueA + 360; }
                            hueC = hueB - hueA;
                            hue = hueA + (int)(inv * hueC);

                        }

                        //fix hue looping past 360
                        if (hue > 360) { hue = hue - 360; }
                        if (hue < 0) { hue = 360 - hue; }


                        // As with the linear mode, amount 1 gives colour A and amount 0 gives
                        // colour B.
                        saturation = saturationA + (int)(inv * saturationC);
                        value = valueA + (int)(inv * valueC);

                        //limit ranges
                        if (hue > 360) { hue = 360; }
                        if (hue < 0) { hue = 0; }
                        if (saturation > 100) { saturation = 100; }
                        if (saturation < 0) { saturation = 0; }
                        if (value > 100) { value = 100; }
                        if (value < 0) { value = 0; }


                        // Only the RGB channels of the HSV result are used; alpha is blended
                        // separately from a1 and a2.
                        PaintDotNet.HsvColor rainbow = new PaintDotNet.HsvColor(hue, saturation, value);
                        targetPixel = ColorBgra.FromColor(rainbow.ToColor());
                        src_b = targetPixel.B;
                        src_g = targetPixel.G;
                        src_r = targetPixel.R;
                        // Alpha is blended linearly in every HSV and spectrum mode, just as in the
                        // straight blend.
                        src_a = (int)(a1 * amount + a2 * inv);
                    }

                    //computer color formulae
                    if (Amount8 >= 5)
                    {
                        // Starts from the plain linear blend, and the sine terms then push each
                        // channel toward 255 or toward 0.
                        double bA = (amount) * b1 + (inv) * b2;
                        double gA = (amount) * g1 + (inv) * g2;
                        double rA = (amount) * r1 + (inv) * r2;
                        double b_inv = 0;
                        double g_inv = 0;
                        double r_inv = 0;
                        double bS = 0;
                        double rS = 0;
                        double gS = 0;
                        // sinInv is 0 at both ends of the gradient and 1 in the middle, so the end
                        // colours stay unchanged and the spectrum is strongest halfway.
                        double sinInv = Math.Sin((inv) * (PI)); //sine wave(color) in 180 degree steps 
                        double sinSpec = Math.Sin((inv) * (doublePI));
                        // The three phases are 120 degrees apart. At inv 0.5 they are 0, about
                        // 0.866 and about -0.866, so one channel stays at its blend, one rises
                        // toward 255 and one falls to about 13% of its value.
                        double sinCyan = Math.Sin(inv * doublePI + (doublePI) * (2.0 / 3.0));
                        double sinGreen = Math.Sin(inv * doublePI + (doublePI) * (1.0 / 3.0));
                        if (Amount8 == 5)
                        {
                            bS = sinSpec;
                            gS = sinCyan;
                            rS = sinGreen;
                        }
                        if (Amount8 == 6)
                        {
                            bS = sinSpec;
                            rS = sinCyan;
                            gS = sinGreen;
                        }
                        if (Amount8 == 7)
                        {
                            gS = sinSpec;
                            rS = sinCyan;
                            bS = sinGreen;
                        }
                        if (Amount8 == 8)
                        {
                            gS = sinSpec;
                            bS = sinCyan;
                            rS = sinGreen;
                        }
                        if (Amount8 == 9)
                        {
                            rS = sinSpec;
                            bS = sinCyan;
                            gS = sinGreen;
                        }
                        if (Amount8 == 10)
                        {
                            rS = sinSpec;
                            gS = sinCyan;
                            bS = sinGreen;
                        }

                        // Positive weights move the channel up by that fraction of the space left
                        // to 255, negative ones down by that fraction of its current value; with a
                        // weight of 0 b_inv stays 0, leaving the blend unchanged.
                        if (bS > 0) { b_inv = 255 - bA; }
                        if (bS < 0) { b_inv = bA; }
                        src_b = (int)(bS * b_inv * sinInv + bA);

                        if (gS > 0) { g_inv = 255 - gA; }
                        if (gS < 0) { g_inv = gA; }
                        src_g = (int)(gS * g_inv * sinInv + gA);

                        if (rS > 0) { r_inv = 255 - rA; }
                        if (rS < 0) { r_inv = rA; }
                        src_r = (int)(rS * r_inv * sinInv + rA);


                    }

                    // Object-only limits the alpha to the source alpha, so transparent pixels stay
                    // transparent and partly transparent edges keep their softness.
                    if (Amount12)
                    {
                        src_a = Math.Min(src[x, y].A, src_a);
                    }

                    // Every channel is clamped because the arithmetic above can go outside 0..255,
                    // for example from truncation or from source colours.
                    targetPixel = ColorBgra.FromBgra(Int32Util.ClampToByte(src_b), Int32Util.ClampToByte(src_g), Int32Util.ClampToByte(src_r), Int32Util.ClampToByte(src_a));
                    dst[x, y] = targetPixel;
                }

            }
        }
    }
}
