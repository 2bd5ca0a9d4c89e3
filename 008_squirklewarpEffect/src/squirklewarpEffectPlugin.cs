/*
 * Implements a Paint.NET distort effect that warps the pixels inside a rotated superellipse region
 * placed within the selection, and can tint them toward the primary colour.
 * OnCreatePropertyCollection and OnCreateConfigUI define the settings and the dialog.
 * OnSetRenderInfo copies the chosen values into the Amount fields, which OnRender, Render and
 * squirkle only read, so those fields must be set before rendering starts. Render finds each
 * pixel's weighted, rotated distance from the centre and passes the pixels inside the radius to
 * squirkle. squirkle computes a displacement from the curve type, samples the source bilinearly at
 * the displaced point, folds out-of-range samples back into the selection if asked, and blends in
 * shading and edge feathering; pixels outside the region are copied or made transparent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

[assembly: AssemblyTitle("squirklewarp")]
[assembly: AssemblyDescription("squirklewarp")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Author")]
[assembly: AssemblyProduct("squirklewarp")]
[assembly: AssemblyCopyright("Copyright © 2003,2013 Example Author")]
[assembly: AssemblyTrademark("^_^")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("1.0.*")]

namespace squirklewarpEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "squirklewarp")]
    public class squirklewarpEffectPlugin
        : PropertyBasedEffect
    {
        /// <summary>
        /// Passed to the base constructor as the effect's menu name.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "squirklewarp";
            }
        }

        /// <summary>
        /// Builds a new Bitmap on each call from an embedded resource, which the Bitmap(Type,
        /// string) constructor looks up relative to the type's namespace.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(squirklewarpEffectPlugin), "squirklewarp.png");
            }
        }

        /// <summary>
        /// Render maps each component from -1..1 across the selection, so (0, 0) is the middle and
        /// (1, 1) is the bottom-right corner; squirkle reuses it as a pixel offset in the shading
        /// patterns.
        /// </summary>
        private Pair<double, double> Amount1 = Pair.Create(0.00, 0.00); // [] Position of middle [object Pair<System.Double,System.Double>]
        /// <summary>
        /// Render converts this to radians and uses it both to rotate pixel offsets into the
        /// shape's frame and, in squirkle, to rotate the displacement back.
        /// </summary>
        private double Amount2 = 0.00; // [-90,90] Angle (degrees) [0]
        /// <summary>
        /// Render turns this into the weights 1 + v and 1 - v on the X and Y power terms; at 1 the
        /// Y term drops out, so the region becomes a band along Y.
        /// </summary>
        private double Amount3 = 0.00; // [-1,1] Wide ...                                                      ...tall [0]
        /// <summary>
        /// Used as the exponent p of the distance and in several curve and shading formulas; its
        /// reciprocal is taken, and the property range keeps it at 0.3 or more.
        /// </summary>
        private double Amount4 = 2.00; // [0.3,20] Shape exponent (shape: 1 = diamond,2 = circle,2+ = squircle) [2]
        /// <summary>
        /// A percentage of the selection's longer side: 25 on a 400 by 300 selection gives a radius
        /// of 100 pixels.
        /// </summary>
        private double Amount5 = 25; // [0,200] Size [25]
        /// <summary>
        /// Scales the displacement; with the default negative value the sample point lies further
        /// from the centre than the output pixel.
        /// </summary>
        private double Amount6 = -1.50; // [-2, 2] Magnification (>0 for most) [-1.5]
        /// <summary>
        /// squirkle multiplies this by pi, so 0.35 becomes about 1.10 before the curve formulas use
        /// it.
        /// </summary>
        private double Amount7 = 0.35; // [0.1, 2] Curvature [0.35]
        /// <summary>
        /// Index 0 to 14 matched by the first switch in squirkle.
        /// </summary>
        private byte Amount8 = 0; // [0,14] Curve Type [0]
        /// <summary>
        /// When true, squirkle tapers the magnification linearly to zero at the outer edge, so the
        /// warp meets the untouched pixels without a jump.
        /// </summary>
        private bool Amount9 = true; // [0,1] Lock edge to background [1] (squirkular gap unlocked if false)
        /// <summary>
        /// Divided by 100 to give the primary colour's share of the shading mix: 13 gives 0.13
        /// primary and 0.87 source colour.
        /// </summary>
        private double Amount10 = 13.00; // [0,100] Shading (from Primary color) [13]
        /// <summary>
        /// Index 0 to 12 matched by the second switch in squirkle; 0 keeps the weight chosen by the
        /// curve type.
        /// </summary>
        private byte Amount11 = 0; // [0,12] Shading pattern [0]
        /// <summary>
        /// Makes pixels outside the region transparent and fades alpha over the region's last pixel
        /// ring instead of blending colour.
        /// </summary>
        private bool Amount12 = false; // [0,1] Background transparent [0]
        /// <summary>
        /// Only 1 (reflect) and 2 (wrap) move out-of-range sample points back into the selection;
        /// with 0, such pixels keep their source colour, or become fully transparent when Amount12
        /// is set.
        /// </summary>
        private byte Amount13 = 0; // [0,2] To fill holes created by distortions (repeat type) [0] (0) none,(1) reflect repeat (smooth),(2) straight repeat (fly eye)
        /// <summary>
        /// Keys that connect each property, its dialog control and the token read in
        /// OnSetRenderInfo; each one is named after the field it fills.
        /// </summary>
        public enum PropertyNames
        {
            Amount1, //startingpoint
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
            Amount13
        }

        /// <summary>
        /// The ordinal of each member, 0 to 12, becomes the byte in Amount11; OnCreateConfigUI
        /// gives each member its visible label.
        /// </summary>
        public enum Amount11Options
        {
            Amount11Option1,
            Amount11Option2,
            Amount11Option3,
            Amount11Option4,
            Amount11Option5,
            Amount11Option6,
            Amount11Option7,
            Amount11Option8,
            Amount11Option9,
            Amount11Option10,
            Amount11Option11,
            Amount11Option12,
            Amount11Option13
        }
        /// <summary>
        /// The ordinal of each member, 0 to 14, becomes the byte in Amount8 and selects the
        /// matching case in squirkle.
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
            Amount8Option12,
            Amount8Option13,
            Amount8Option14,
            Amount8Option15
        }
        /// <summary>
        /// The ordinal of each member, 0 to 2, becomes the byte in Amount13.
        /// </summary>
        public enum Amount13Options
        {
            Amount13Option1,
            Amount13Option2,
            Amount13Option3
        }

        /// <summary>
        /// Places the effect in the Distort submenu; the Configurable flag makes the host open the
        /// dialog built by OnCreateConfigUI before rendering.
        /// </summary>
        public squirklewarpEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Distort, EffectFlags.Configurable)
        {

        }

        /// <summary>
        /// Defaults and ranges match the field initializers, so a render with default settings uses
        /// the same values the fields start with; each choice list defaults to its first option,
        /// index 0.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Each component is limited to -1..1, which Render maps from one selection edge to the
            // other.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.00, 0.00), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0))); //startingpoint
            props.Add(new DoubleProperty(PropertyNames.Amount2, 0, -90, 90));
            props.Add(new DoubleProperty(PropertyNames.Amount3, 0, -1, 1));
            props.Add(new DoubleProperty(PropertyNames.Amount4, 2, 0.3, 20));
            props.Add(new DoubleProperty(PropertyNames.Amount5, 25, 0, 200));
            props.Add(new DoubleProperty(PropertyNames.Amount6, -1.5, -2, 2));
            props.Add(new DoubleProperty(PropertyNames.Amount7, 0.35, 0.1, 2));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount8Options>(PropertyNames.Amount8, Amount8Options.Amount8Option1, false));
            props.Add(new BooleanProperty(PropertyNames.Amount9, true));
            props.Add(new DoubleProperty(PropertyNames.Amount10, 13, 00, 100));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount11Options>(PropertyNames.Amount11, Amount11Options.Amount11Option1, false));
            props.Add(new BooleanProperty(PropertyNames.Amount12, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount13Options>(PropertyNames.Amount13, Amount13Options.Amount13Option1, false));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Starts from the host's default controls for every property, then changes labels,
            // step sizes and list names.
            ControlInfo configUI = CreateDefaultConfigUI(props);

            //startingpoint displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "position of middle");
            // The slider and up-down steps are in the same -1..1 units as the position, so 0.05
            // moves the centre by 2.5 percent of the selection width.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // The source image is placed under the position control so the user can pick the
            // centre on the picture itself.
            Surface srcSurf = EnvironmentParameters.SourceSurface;
            System.Drawing.Bitmap PointImage = srcSurf.CreateAliasedBitmap();
            ImageResource ImageForBackGround = ImageResource.FromImage(PointImage);
            
             configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, ImageForBackGround);

            //angle displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "angle (degrees)");
            // Step sizes are in the property's own units, so here 0.05 means a twentieth of a
            // degree.
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            //tilt displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "wide ...                                                      ...tall");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            //exponent displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "shape exponent (shape: 1 = diamond,2 = circle,2+ = squircle)");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            //size displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "size");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            //magnify displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "magnification (negative magnifies for most)");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            //curvature displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "curvature");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            //shape type listbox name with  simple drop down list items
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "curve type");
            // The list control is fetched so that each enum value can get a readable name; the
            // number at the start of each name is the index the user sees.
            PropertyControlInfo shapetypeControl = configUI.FindControlForPropertyName(PropertyNames.Amount8);
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option1, "0.semi-squirkular");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option2, "1. inverted semi-squirkular");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option3, "2. half round");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option4, "3. inverted half round");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option5, "4. Cosh");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option6, "5. Tanh");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option7, "6. Sinh");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option8, "7. old rings (non smoothed edges)");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option9, "8. smooth ripples");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option10, "9. new rings thin");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option11, "10. new rings fat");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option12, "11. cross/(butterfly - edge unlocked)");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option13, "12. pyramid");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option14, "13. anti-pyramid");
            shapetypeControl.SetValueDisplayName(Amount8Options.Amount8Option15, "14. octagon");

            //outsideblank displayname
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
            // With an empty display name, the checkbox shows only this description text.
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "lock edge to background");

            //color displayname, slider increments
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "shading (from Primary color)");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            //shade type listbox name with simple drop down list items
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "shading pattern");
            // Names the shading patterns in enum order; the n-th name is the index n - 1 that
            // squirkle's second switch receives.
            PropertyControlInfo PatternControl = configUI.FindControlForPropertyName(PropertyNames.Amount11);
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option1, "0. default (best)");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option2, "1. subtle squirkular");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option3, "2. more edge");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option4, "3. extreme edges");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option5, "4. like ripples");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option6, "5. primary middle,opposite color edges");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option7, "6. source sides");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option8, "7. source top and bottom");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option9, "10. harlequin");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option10, "11. edge and middle cross (good for 'butterfly')");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option11, "12. canvas edge only");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option12, "13. diamonds");
            PatternControl.SetValueDisplayName(Amount11Options.Amount11Option13, "14. warped grid (try this!)");

            //outsidetrans
            //checkbox: transparent outside
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.Description, "Background transparent");

            //simple fill empty part of image generated
            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, "repeat type (to fill holes)");
            // Names the three repeat modes in the order of the values 0, 1 and 2 that squirkle
            // tests.
            PropertyControlInfo simplefillinControl = configUI.FindControlForPropertyName(PropertyNames.Amount13);
            simplefillinControl.SetValueDisplayName(Amount13Options.Amount13Option1, "none");
            simplefillinControl.SetValueDisplayName(Amount13Options.Amount13Option2, "reflect repeat (smooth)");
            simplefillinControl.SetValueDisplayName(Amount13Options.Amount13Option3, "straight repeat (fly eye)");

            return configUI;
        }

        /// <summary>
        /// Copies every setting from the new token into the fields that rendering reads. Choice
        /// properties hold a boxed enum value, which is cast to int and then to byte, so the field
        /// holds the option's ordinal. For example, Amount8Option3 gives Amount8 = 2.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount2 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount2)).Value;
            Amount1 = ((Property<Pair<double, double>>)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount3 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount3)).Value;
            Amount4 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount4)).Value;
            Amount6 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount6)).Value;
            Amount5 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount5)).Value;
            Amount8 = (byte)(int)((Property<object>)newToken.GetProperty(PropertyNames.Amount8)).Value;
            //The listbox and radiobox properties use byte to equal the index value
            Amount10 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount10)).Value;
            Amount11 = (byte)(int)((Property<object>)newToken.GetProperty(PropertyNames.Amount11)).Value;//The listbox and radiobox properties use byte to equal the index value
            Amount7 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount7)).Value;

            Amount9 = ((Property<bool>)newToken.GetProperty(PropertyNames.Amount9)).Value;
            Amount12 = ((Property<bool>)newToken.GetProperty(PropertyNames.Amount12)).Value;
            Amount13 = (byte)(int)((Property<object>)newToken.GetProperty(PropertyNames.Amount13)).Value; //same

            // The base call comes after all fields are set, so the new values are in place before
            // the base class continues.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets the text of the dialog's title bar before the base method applies the window
        /// properties.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Squirklewarp                            Oct 2012      Sample Artist";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Renders rois[startIndex] through rois[startIndex + length - 1]; each rectangle is
        /// handled on its own, and calls share no state except the Amount fields, which they only
        /// read.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // With length 0 there is nothing to draw, so the method returns before touching the
            // surfaces.
            if (length == 0)
            {
                return;
            }

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Reads from the source surface and writes the destination, so a sample never
                // reads a pixel that this render has already warped.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Computes the output colour of a pixel (x, y) inside the region. X and Y are its rotated
        /// offsets from the centre with Y pointing up, squirk is its weighted distance, outerRadius
        /// is the radius plus one, and the four trig values come from Render. The first switch
        /// picks the displacement factor sN2 and a default shading weight, magnification scales the
        /// displacement, the displacement is rotated back to image axes, then the displaced point
        /// is folded, sampled bilinearly and blended.
        /// </summary>
        private ColorBgra squirkle(Surface src, int x, int y, double X, double Y, double squirk, double outerRadius, int W, int H, ColorBgra primaryColor, double cosa, double cosb, double sina, double sinb)
        {
            // The result starts as the source pixel, so it is returned unchanged when the sample
            // point falls outside the selection and no later branch replaces it.
            ColorBgra pixel = src[x, y];
            int b = pixel.B;
            int g = pixel.G;
            int r = pixel.R;
            int a = pixel.A;

            // Sample coordinates are measured from this rectangle's top-left corner, matching the
            // W and H that Render passes in.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            double absX = Math.Abs(X);
            double absY = Math.Abs(Y);
            double magnification = Amount6;
            // With the default 0.35 this is about 1.10.
            double curvature = Amount7 * Math.PI;
            // Normalised radius, 0 at the centre and 1 at the edge, since the caller only sends
            // pixels with squirk <= outerRadius. With outerRadius = 51 and squirk = 25.5 this is 0.5.
            double normalisedRadius = squirk / outerRadius;
            // rDif and mDif are the horizontal and vertical displacement; they are set after the
            // curve switch.
            double rDif = 0;
            double mDif = 0;
            // The default sN1 keeps the sign of X; cases 2, 4, 8, 9 and 10 use this default
            // instead of setting their own.
            double sN1 = Math.Sign(X) * normalisedRadius;
            double sN2 = (sN1 * curvature);
            // With Amount10 = 13, addColor is 0.13 and subColor is 0.87; the two always sum to 1.
            double addColor = Amount10 / 100;
            double subColor = 1 - addColor;
            double shadeWeight = 1;
            // W / 2 is integer division, so with W = 201 and Amount1.First = 0.5 this is 50 pixels
            // from the middle.
            double middleX = (Amount1.First) * (W / 2);//middle x
            double middleY = (Amount1.Second) * (H / 2);//middle y
            double shadeX = 1;
            double shadeY = 1;
            // Each case sets sN2, which scales how far the sample moves, and the default shading
            // weight. Cases 7 to 10 also halve the magnification and multiply the curvature by 10.
            switch (Amount8)
            {
                // Case 0 sets sN1 = 2^(1/p) times the normalised radius: with p = 2 and a
                // normalised radius of 0.5 it is about 0.707, and sN2 is about 0.78 at the default
                // curvature.
                case 0:
                    //(0)semi-squirkular curves
                    sN1 = Math.Pow((2.0 * Math.Pow((squirk / outerRadius), Amount4)), (1.0 / Amount4));
                    sN2 = sN1 * curvature;
                    shadeWeight = Math.Pow(normalisedRadius, Amount4);
                    break;
                // Case 1 is case 0 subtracted from 1, so the push is strongest near the centre and
                // shrinks outward.
                case 1:
                    //(1)inverted semi-squirkular curves
                    sN1 = (1 - Math.Pow((2 * Math.Pow((squirk / outerRadius), Amount4)), (1 / Amount4)));
                    sN2 = sN1 * curvature;
                    shadeWeight = normalisedRadius * normalisedRadius;
                    break;
                // The cosine of the signed radius times the curvature is 1 at the centre and
                // decreases outward while the angle stays below pi.
                case 2:
                    //(2)smooth rings/semicircle gaps
                    sN2 = (Math.Cos(sN1 * curvature));
                    shadeWeight = normalisedRadius;
                    break;
                case 3:
                    //(3)rings/full circle gaps
                    sN1 = (outerRadius - squirk) / outerRadius;
                    sN2 = (Math.Cos(sN1 * curvature));
                    shadeWeight = sN1 * sN1;
                    break;

                // cosh(0) - 1 is 0, so there is no push at the centre, and the push grows outward.
                case 4:
                    //(4)cosh
                    sN2 = Math.Cosh(sN1 * curvature) - 1;
                    shadeWeight = normalisedRadius * normalisedRadius;
                    break;
                // The tanh argument is measured from the edge, so sN2 is 0 at the outer edge.
                case 5:
                    //(5)tanh
                    sN2 = Math.Tanh(((outerRadius - squirk) / outerRadius) * curvature);
                    shadeWeight = 1 - Math.Abs(sN2);
                    break;
                case 6:
                    //(6)sinh
                    sN1 = normalisedRadius * normalisedRadius;
                    // Squaring the normalised radius first keeps sN1 small near the centre, which
                    // makes the sinh push grow slowly there.
                    sN2 = Math.Sinh(sN1 * curvature);
                    shadeWeight = normalisedRadius * normalisedRadius;
                    break;
                case 7:
                    //(7)smooth ripples more edge
                    magnification = Amount6 / 2;
                    // The tenfold curvature makes tan pass through many periods over the radius,
                    // which gives the ripples.
                    curvature = Amount7 * Math.PI * 10;
                    sN1 = normalisedRadius * normalisedRadius;
                    sN2 = Math.Tan(sN1 * curvature);
                    shadeWeight = 1 - Math.Abs(Math.Cos(sN1 * curvature));
                    break;
                case 8:
                    //(|)new rings thin (lines go top bottom)
                    magnification = Amount6 / 2;
                    curvature = Amount7 * Math.PI * 10;
                    // The absolute cosine keeps sN2 between 0 and 1, and the shading weight is its
                    // complement.
                    sN2 = (Math.Abs(Math.Cos(sN1 * curvature)));//addto...
                    shadeWeight = 1 - sN2;
                    break;
                case 9:
                    //(/)new rings leftbottom to topright (lines go diagonal)
                    magnification = Amount6 / 2;
                    curvature = Amount7 * Math.PI * 10;
                    sN2 = (Math.Tan(normalisedRadius * curvature));//addto...
                    // Setting sN2 to W, an integer, makes the cleanup near the end compute
                    // edgeWeight = sN2 - (int)sN2 = 0 there, so the source colour is restored over
                    // those bands.
                    if (sN2 > .5 || sN2 < -.5) sN2 = W;//limit wave and stop stripping
                    shadeWeight = Math.Abs(Math.Cos((Math.Abs(sN1) * curvature) * 2 - (Math.PI / 3)));
                    break;
                case 10:
                    //(\)new rings diagonal like above but diagonal other way (lines go diagonal)
                    magnification = Amount6 / 2;
                    curvature = Amount7 * Math.PI * 10;
                    sN2 = (Math.Tan(normalisedRadius * curvature));//addto...
                    // Same mechanism as case 9 with a wider limit of 0.9.
                    if (sN2 > .9 || sN2 < -.9) sN2 = W;//limit wave and stop stripping
                    shadeWeight = Math.Abs(Math.Cos((Math.Abs(sN1) * curvature) * 2 - (Math.PI / 3)));
                    break;
                case 11:
                    //(=)new rings thin diagonal (lines go diagonal)

                    magnification = Amount6;
                    curvature *= 100;
                    // Same sN1 as case 0.
                    sN1 = (Math.Pow((2.0 * Math.Pow((squirk / outerRadius), Amount4)), (1.0 / Amount4)));

                    // Each term divides by absX or absY, so the push grows as the point nears the
                    // rotated axes, which gives the starburst.
                    sN2 = ((W / absX) * sN1 * curvature / H) + ((H / absY) * sN1 * curvature / W);//starburst

                    shadeWeight = Math.Pow(normalisedRadius, Amount4);

                    break;
                case 12:
                    //(x)cross - usually used by edge lock false
                    sN1 = (absX + absY) / outerRadius;
                    // sN1 here is the sum of absX and absY over the radius, so its contours are
                    // diamonds whatever Amount4 is.
                    sN2 = sN1 * curvature;
                    shadeWeight = Math.Pow(normalisedRadius, Amount4);
                    break;
                case 13:
                    //(+)plus - usually used by edge lock false
                    sN1 = (1 - ((absX + absY) / outerRadius));
                    sN2 = sN1 * curvature;
                    shadeWeight = Math.Pow(normalisedRadius, Amount4);
                    break;
                case 14:
                    ///\pyramid
                    //diamond exponent like '33' results in an odd pyramid size (usually small) which works ok with this.
                    sN1 = (Math.Pow((2.0 * Math.Pow((squirk / outerRadius), Amount4)), (1.0 / Amount4)));
                    // The pyramid terms grow linearly with distance in pixels, so curvature is cut by
                    // 100 to keep the push near the scale of the other types.
                    curvature = curvature / 100;
                    // The push grows linearly with absX and absY, and the two terms are scaled by
                    // W / H and H / W.
                    sN2 = ((absX) * sN1 * curvature) * W / H + ((absY) * sN1 * curvature) * H / W;//pyramid

                    shadeWeight = Math.Pow(normalisedRadius, Amount4);
                    break;
            }

            // With the edge lock on, this replaces any magnification the switch chose, including
            // the halved value of cases 7 to 10. With Amount6 = -1.5, squirk = 25.5 and
            // outerRadius = 51, the magnification is -0.75, and it falls to 0 at the edge.
            if (Amount9) magnification = Amount6 * (1 - squirk / outerRadius);//not centered
            // This rotates the displacement back to image axes. At angle 0 (cosa = 1, cosb and
            // sina near 0), X = 20, sN2 = 0.78 and magnification = -0.75, rDif is about 11.7, so
            // the sample lies about 11.7 pixels to the right.
            rDif = (sN2 * X * -cosa + sN2 * Y * -cosb) * magnification;
            mDif = (sN2 * Y * -sinb + sN2 * X * (sina)) * magnification;

            // Measured from the selection's top-left corner, like W and H.
            double sampleX = x + rDif - selection.Left;//push
            // mDif is subtracted because Y points up while image rows increase downward.
            double sampleY = y - mDif - selection.Top;
            int folds = 0;
            // Distance from the outer thin edge. outerRadius here is the caller's radius plus 1, so this
            // runs from 0 to 1 over the last pixel and serves as a blend weight.
            double edgeWeight = outerRadius - squirk;

            // Pattern 0 keeps the shadeWeight chosen by the curve type. Every other pattern replaces
            // it, so shadeWeight is always the shading weight, where 0 means no primary colour and 1
            // means full shading.
            switch (Amount11)
            {
                // Cases 1 to 12 each replace the default weight.
                case 1:
                    //default
                    shadeWeight = Math.Pow(normalisedRadius, Amount4);
                    break;
                case 2:
                    //squirkular sindish
                    shadeWeight = normalisedRadius * normalisedRadius;
                    break;
                case 3:
                    // This uses sN1 from whichever curve case ran, so its range depends on the
                    // curve type.
                    shadeWeight = sN1 * sN1;//spiky
                    break;
                case 4:
                    shadeWeight = 1 - Math.Abs((Math.Cos(sN1 * curvature)));//squirkular copy
                    break;
                case 5:
                    // Where sN2 is above 1 this weight is negative, which pushes the blend past
                    // the sample colour; the final clamp keeps the channels within 0 to 255.
                    shadeWeight = 1 - sN2; //source squirkly
                    break;
                // With W = 200 and middleX = 0, the weight is 1 at sampleX = 0 and falls to 0 at
                // sampleX = 100.
                case 6:
                    //source side
                    shadeWeight = 1 - Math.Abs(Math.Sin(Math.Abs((sampleX - middleX) / (W / 2)) * Math.PI / 2));
                    break;
                // Same as case 6, along the vertical axis with H.
                case 7:
                    //source tb
                    shadeWeight = 1 - Math.Abs(Math.Sin(Math.Abs((sampleY - middleY) / (H / 2)) * Math.PI / 2));
                    break;
                // Case 8 uses 1 - shadeX * shadeY, or the plain product where shadeY is larger
                // than shadeX.
                case 8:
                    //tri x/tri y to edge lock
                    shadeX = 1 - Math.Abs(Math.Sin(Math.Abs((sampleX - middleX) / (W / 2)) * Math.PI * 2));
                    shadeY = 1 - Math.Abs(Math.Sin(Math.Abs((sampleY - middleY) / (H / 2)) * Math.PI * 2));
                    shadeWeight = 1 - (shadeX * shadeY);
                    if (shadeY > shadeX) shadeWeight = shadeY * shadeX;
                    break;
                // Each axis has period pi here, and the larger of the two values wins.
                case 9:
                    //max horz or vert
                    shadeX = 1 - Math.Abs(Math.Sin(Math.Abs((sampleX - middleX) / (W / 2)) * Math.PI));
                    shadeY = 1 - Math.Abs(Math.Sin(Math.Abs((sampleY - middleY) / (H / 2)) * Math.PI));
                    shadeWeight = (shadeX);
                    if ((shadeY) >= (shadeX)) { shadeWeight = (shadeY); }
                    break;
                // Like case 9 but with a quarter-period, so each axis falls from 1 to 0 over half
                // the selection.
                case 10:
                    //max horz top/bot vert
                    shadeX = 1 - Math.Abs(Math.Sin(Math.Abs((sampleX - middleX) / (W / 2)) * Math.PI / 2));
                    shadeY = 1 - Math.Abs(Math.Sin(Math.Abs((sampleY - middleY) / (H / 2)) * Math.PI / 2));
                    shadeWeight = (shadeX);
                    if ((shadeY) >= (shadeX)) { shadeWeight = (shadeY); }
                    break;
                // The factor 20 gives many narrow peaks on each axis, and their product makes a
                // grid of diamonds.
                case 11:
                    //harlequin
                    shadeX =1 - Math.Abs(Math.Cos((Math.Abs((sampleX - middleX) / (W / 2)) * Math.PI) * 20));
                    shadeY =1 - Math.Abs(Math.Cos((Math.Abs((sampleY - middleY) / (H / 2)) * Math.PI) * 20));
                    shadeWeight = shadeX*shadeY;
                    break;
                // This adds middleX instead of subtracting it and uses quarter widths, so the
                // stripes are tied to the canvas rather than the centre.
                case 12:
                    //edge x
                    shadeX = (Math.Abs(Math.Sin(Math.Abs((sampleX + middleX) / (W / 4)) * Math.PI * 5)));
                    shadeY = (Math.Abs(Math.Sin(Math.Abs((sampleY - middleY) / (H / 4)) * Math.PI * 5)));
                    shadeWeight = 1 - ((shadeY+shadeX)/2);
                    break;
                case 0:
                    //default
                    break;
            }
            // Weight of the warped sample. It is paired with shadeWeight, so the two weights sum to 1.
            double sampleWeight = 1-shadeWeight;

            //sidefill:(1)self reflects (smooth)
            if (Amount13 == 1)//mirror
            {
                // The reflect mode folds coordinates with period W - 1. For example, with W = 101
                // and sampleX = 130, folds = 1 is odd, so sampleX = 100 - 30 = 70.
                if (sampleX < 0) sampleX = -sampleX;
                // Only coordinates at W - 1 or beyond need folding; smaller positive values are
                // already in range.
                if (sampleX >= W - 1)
                {
                    folds = (int)(sampleX / (W - 1));
                    if (folds % 2 >= 1)
                    { sampleX = (W - 1) - sampleX % (W - 1); }
                    else if (folds % 2 < 1) { sampleX = sampleX % (W - 1); }
                }
                // Y folds in the same way with period H - 1.
                if (sampleY < 0) sampleY = -sampleY;
                if (sampleY >= H - 1)
                {
                    folds = (int)(sampleY / (H - 1));
                    if (folds % 2 >= 1)
                    { sampleY = (H - 1) - sampleY % (H - 1); }
                    else if (folds % 2 < 1) { sampleY = sampleY % (H - 1); }
                }
            }
            else if(Amount13==2)//repeat
            {
                if (sampleX < 0)
                {
                    // Wraps a negative coordinate to the far side. With W = 101 and sampleX = -10 the
                    // result is 101 - 10 = 91. A value landing exactly at W - 1 or beyond still
                    // fails the bounds check below.
                    sampleX = (W - (Math.Abs(sampleX % (W - 1))));//coordinate calc
                }
                // Wraps from the far side: with W = 101 and sampleX = 130 the result is 130 % 100
                // = 30.
                if (sampleX >= W - 1)
                {
                    sampleX = sampleX % (W - 1);
                }
                // Y wraps in the same way as X, using H.
                if (sampleY < 0)
                {
                    sampleY = (H - (Math.Abs(sampleY % (H - 1))));
                }
                if (sampleY >= H - 1)
                {
                    sampleY = sampleY % (H - 1);
                }
            }//end simple fill in 2/3

            //src[x,y]<-copy when out of boundry
            if (squirk <= outerRadius && sampleX >= 0 && sampleX < W - 1 && sampleY >= 0 && sampleY < H - 1)
            {
                /*P1--P2 calc between/study bilinear
                 * |    | 
                 * P3--P4*/

                //shares the area of the squirkle pixel and calculates the color and alpha
                sampleX += selection.Left;//back to image coordinates
                sampleY += selection.Top;
                // The coordinates are not negative after the bounds test, so the int cast equals
                // the floor and P1 is the top-left of the four neighbours.
                int P1x = (int)(sampleX);
                int P1y = (int)(sampleY);
                // Bilinear weights: P1xs1 weighs the left column and P1xs2 the right. For sampleX =
                // 10.3 they are 0.7 and 0.3.
                double P1xs1 = 1 - (sampleX - P1x);
                // P1ys1 and P1ys2 weigh the upper and lower rows in the same way.
                double P1xs2 = 1 - P1xs1;
                double P1ys1 = 1 - (sampleY - P1y);
                double P1ys2 = 1 - P1ys1;

                // These image coordinates lie inside the selection, as the test above checks.
                int SP1b = src[P1x, P1y].B;
                int SP1g = src[P1x, P1y].G;
                int SP1r = src[P1x, P1y].R;
                int SP1a = src[P1x, P1y].A;

                // The bounds test keeps sampleX below W - 1, so P1x + 1 and P1y + 1 stay inside
                // the selection.
                int SP2b = src[P1x + 1, P1y].B;
                int SP2g = src[P1x + 1, P1y].G;
                int SP2r = src[P1x + 1, P1y].R;
                int SP2a = src[P1x + 1, P1y].A;

                int SP3b = src[P1x, P1y + 1].B;
                int SP3g = src[P1x, P1y + 1].G;
                int SP3r = src[P1x, P1y + 1].R;
                int SP3a = src[P1x, P1y + 1].A;

                int SP4b = src[P1x + 1, P1y + 1].B;
                int SP4g = src[P1x + 1, P1y + 1].G;
                int SP4r = src[P1x + 1, P1y + 1].R;
                int SP4a = src[P1x + 1, P1y + 1].A;

                // Each row is mixed horizontally, then the two rows vertically. With SP1b = 100,
                // SP2b = 200 and weights 0.7 and 0.3, the top row gives 130.
                int sampleB = (int)((SP1b * P1xs1 + SP2b * P1xs2) * P1ys1 + (SP3b * P1xs1 + SP4b * P1xs2) * P1ys2);
                int sampleG = (int)((SP1g * P1xs1 + SP2g * P1xs2) * P1ys1 + (SP3g * P1xs1 + SP4g * P1xs2) * P1ys2);
                int sampleR = (int)((SP1r * P1xs1 + SP2r * P1xs2) * P1ys1 + (SP3r * P1xs1 + SP4r * P1xs2) * P1ys2);
                int sampleA = (int)((SP1a * P1xs1 + SP2a * P1xs2) * P1ys1 + (SP3a * P1xs1 + SP4a * P1xs2) * P1ys2);


                // The warped sample gets sampleWeight, and the shading part mixes the primary
                // colour with the source pixel at P1. With shadeWeight = 0.25 and addColor = 0.13,
                // the result is 75 percent sample plus 25 percent of a 13:87 primary and source
                // mix.
                b = (int)(sampleB * (sampleWeight) + shadeWeight * ((primaryColor.B * addColor) + (src[P1x, P1y].B * subColor)));
                g = (int)(sampleG * (sampleWeight) + shadeWeight * ((primaryColor.G * addColor) + (src[P1x, P1y].G * subColor)));
                r = (int)(sampleR * (sampleWeight) + shadeWeight * ((primaryColor.R * addColor) + (src[P1x, P1y].R * subColor)));
                // Alpha comes from the sample alone, so shading never changes transparency.
                a = sampleA;
                // Over the outermost pixel ring, edgeWeight falls from 1 to 0, which blends from the
                // warped result back to the original pixel and anti-aliases the region boundary.
                if (!Amount12 && squirk >= outerRadius - 1)
                {
                    edgeWeight = outerRadius - squirk;//relace distress
                    // With squirk = 50.6 and outerRadius = 51, edgeWeight is 0.4, so 60 percent of
                    // the original pixel is mixed with 40 percent of the result.
                    b = (int)(src[x, y].B * (1 - edgeWeight) + b * edgeWeight);
                    g = (int)(src[x, y].G * (1 - edgeWeight) + g * edgeWeight);
                    r = (int)(src[x, y].R * (1 - edgeWeight) + r * edgeWeight);
                    a = (int)(src[x, y].A * (1 - edgeWeight) + a * edgeWeight);
                }
                // In transparent mode that same last ring fades alpha instead of blending colour.
                // edgeWeight was already set above to the matching outerRadius - squirk.
                if (Amount12 && squirk >= outerRadius - 1) { a = (int)(edgeWeight * a); }//checkbox option
            }//end with bounds
            else if(Amount12 && Amount13==0)//repeat option off transparency on
            {
                // Transparency is on and no repeat mode can bring the sample back, so the pixel is
                // cleared instead of keeping the source colour.
                b = 0;
                g = 0;
                r = 0;
                a = 0;
            }
            // This runs whether or not the sample was in range, and blends the result toward the
            // source pixel where the sN2 limit of case 9 applies.
            if (Amount8 == 9)//add fn copy/cut clean for "/" pattern
            {
                if (Math.Abs(sN2) >= .49)//clean when reaches the edge: 
                {//*  actually the path is cleaned up here
                    // Where case 9 set sN2 to W, this is 0 and the source colour comes back in
                    // full; for sN2 between 0.49 and 0.5 it is about sN2 itself, a near-even
                    // blend.
                    edgeWeight = sN2-(int)sN2;//replace distress//calls rendering variable
                    b = (int)(src[x, y].B * (1 - edgeWeight) + b * edgeWeight);
                    g = (int)(src[x, y].G * (1 - edgeWeight) + g * edgeWeight);
                    r = (int)(src[x, y].R * (1 - edgeWeight) + r * edgeWeight);
                    if (Amount12) a = (int)(a* edgeWeight);
                }
                if (Amount12)
                {
                    // With transparency on, the same bands become fully transparent.
                    if (sN2 > .5 || sN2 < -.5) a = 0;//see process just above
                }
            }
            if (Amount8 == 10)//copy/cut clean for "\" pattern
            {
                if (Math.Abs(sN2) >= .89)//clean when reaches the edge: 
                {//*  actually the path is cleaned up here
                    // Like case 9 but halved, so at most about half of the result is kept near the
                    // 0.9 limit.
                    edgeWeight = (sN2-(int)sN2)*.5;//replace distress//calls rendering variable
                    b = (int)(src[x, y].B * (1 - edgeWeight) + b * edgeWeight);
                    g = (int)(src[x, y].G * (1 - edgeWeight) + g * edgeWeight);
                    r = (int)(src[x, y].R * (1 - edgeWeight) + r * edgeWeight);
                    if(Amount12) a = (int)(a * edgeWeight);
                }
                if (Amount12)
                {
                    if (sN2 > .9 || sN2 < -.9) a = 0;//see process just above
                }
            }
            // Blends with weights outside 0..1 can leave a channel below 0 or above 255, so each
            // one is clamped to a byte.
            return ColorBgra.FromBgra(Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r), Int32Util.ClampToByte(a));
        }//end squirkle();

        /// <summary>
        /// Draws one rectangle. Sizes, centre, rotation and radius come from the whole selection,
        /// so every rectangle uses the same shape. Each pixel inside the radius plus one is warped
        /// by squirkle; any other pixel is copied or cleared.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            ColorBgra primaryColor = EnvironmentParameters.PrimaryColor;
            double rotatedX, rotatedY;
            // W and H are the selection's size; squirkle uses them as the range of valid sample
            // coordinates.
            int H = selection.Bottom - selection.Top; int W = selection.Right - selection.Left; int longerSide = H;
            // The shape's size is a share of the longer side, so on a 400 by 300 selection a size
            // of 100 percent means 400 pixels.
            if (H < W) longerSide = W;//Square shape tracks the longest side for <shape> size being 100%
            // Degrees to radians: 30 becomes pi/6.
            double trueAngle = (Amount2 / 180) * Math.PI;
            double sina = Math.Sin(trueAngle);
            // sinb equals cos(angle) and cosb equals sin(angle), so the pair rotates points by the
            // angle.
            double sinb = Math.Sin(Math.PI / 2 - trueAngle);
            double cosa = Math.Cos(trueAngle);
            double cosb = Math.Cos(Math.PI / 2 - trueAngle);

            //Amount1 tilt start <okay>
            double amount1x = W / 2 * (1 + Amount1.First);
            double amount1y = H / 2 * (1 + Amount1.Second);
            //Amount1 tilt end</okay>

            int centerx = (int)(selection.Left + amount1x);
            // The centre is truncated to a whole pixel, so offsets from it are integers.
            int centery = (int)(selection.Top + amount1y);
            // With Amount3 = 0.5 the weights are 1.5 and 0.5, so the X term grows faster and the
            // shape is narrower along rotated X.
            double weightX = 1 + Amount3;
            double weightY = 1 - Amount3;
            double power = Amount4;

            // Size 25 on a 400-pixel longer side gives a radius of 100.
            double radius = Amount5 / 100 * longerSide;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    int xdif = x - centerx;
                    // Negated so that Y grows upward, the usual math orientation for the rotation
                    // below.
                    int ydif = -(y - centery);

                    // A standard rotation by the angle; at angle 0 it leaves xdif and ydif
                    // unchanged.
                    rotatedX = xdif * cosa + -ydif * cosb;
                    rotatedY = xdif * sina + ydif * sinb;
                    double absX = Math.Abs(rotatedX);
                    double absY = Math.Abs(rotatedY);

                    double powX = Math.Pow(absX, power);
                    double powY = Math.Pow(absY, power);
                    // One extra pixel forms the ring that squirkle blends against the surrounding
                    // pixels.
                    double outerRadius = radius + 1;//thin edge thickness
                    // With p = 2 and weights of 1, offsets of 30 and 40 give squirk = 50, inside
                    // an outerRadius of 51.
                    double squirk = Math.Pow(weightX * powX + weightY * powY, (1 / power));
                    //squirk <= coverarea
                    if (squirk <= outerRadius)
                    {
                        // The rotated offsets and distance are passed on, so squirkle never has to
                        // compute the shape again.
                        dst[x, y] = squirkle(src, x, y, rotatedX, rotatedY, squirk, outerRadius, W, H, primaryColor, cosa, cosb, sina, sinb);
                    }
                    else if (squirk > outerRadius)
                    {
                        // Outside the region, transparency mode clears the pixel; otherwise the
                        // source is copied unchanged.
                        if (Amount12) dst[x, y] = ColorBgra.Transparent;
                        else if (!Amount12) dst[x, y] = src[x, y];//not in squirkle, no distortion is made in this area
                    }//make background transparent

                }
            }
        }
    }
}
