using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace squirkleEffect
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
                // Indexes the first attribute found, so the assembly must carry an
                // AssemblyCopyrightAttribute or this getter throws IndexOutOfRangeException.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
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
    /// Links the effect to the PluginSupportInfo class above so the host can read its details.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "squirkle")]
    public class squirkleEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// These five fields have no initializer and stay zero or false until OnSetRenderInfo fills
        /// them from the token.
        /// </summary>
        private double            Amount2;
        private double            Amount3;
        private byte              Amount6;
        private byte              Amount7;
        private bool              Amount9;

        public static string StaticName
        {
            get
            {
                return "squirkle";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // The Bitmap(Type, string) constructor loads an embedded manifest resource from
                // the type's assembly, scoped by the type's namespace, so the resource name must
                // match that scope.
                return new Bitmap(typeof(squirkleEffectPlugin), "squirkle.png");
            }
        }

        /// <summary>
        /// Keys that tie each property to its dialog control and to the field read in
        /// OnSetRenderInfo; the comments in OnCreatePropertyCollection give each one's role.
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
        }

        /// <summary>
        /// Registers the effect under the Render submenu; the Configurable flag makes the host open
        /// the dialog built by OnCreateConfigUI.
        /// </summary>
        public squirkleEffectPlugin() : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Initial values match the property defaults; OnSetRenderInfo overwrites them before any
        /// render.
        /// </summary>
        private Pair<double, double> Amount1 = Pair.Create(0.0, 0.0);
        private double              Amount4  = 2;
        private double              Amount5  = 2;
        private int                 Amount8  = 10;
        private bool                Amount10 = true;

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // The shape's middle, as a pair in -1..1 per axis; Render maps -1 to the left or top
            // of the selection bounds, 0 to its centre and 1 to the right or bottom.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));

            props.Add(new DoubleProperty(PropertyNames.Amount2, 0, -90, 90));        // angle (degrees)
            props.Add(new DoubleProperty(PropertyNames.Amount3, 0, -1, 1));          // ellipse eccentricity 
            props.Add(new DoubleProperty(PropertyNames.Amount4, 2, 0.5, 20));        // exponent = shape type
            // Render scales this by a tenth of the larger selection side, so 10 makes the shape's
            // radius equal to that whole side.
            props.Add(new DoubleProperty(PropertyNames.Amount5, 2, 0, 10));          // size of shape
            // Default 0 selects the first member; Render switches on the member's position, so the
            // order of Amount6Options must match the case numbers there.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount6Options>(PropertyNames.Amount6, 0, false));

            // Same rule for Amount7Options: position 0 is source, 1 transparent, 2 secondary
            // colour, 3 primary colour in Render's switch.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount7Options>(PropertyNames.Amount7, 0, false));
            // Line width in pixels; Render clamps it to the shape size.
            props.Add(new Int32Property(PropertyNames.Amount8, 10, 0, 200));         // line width      10
            props.Add(new BooleanProperty(PropertyNames.Amount9, false));            // draw on inside (solid middle)
            props.Add(new BooleanProperty(PropertyNames.Amount10, true));            // do smoothing

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "middle");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // Puts the source image under the middle picker so the point can be placed over the
            // picture itself.
            Surface sourceSurface = EnvironmentParameters.SourceSurface;
            System.Drawing.Bitmap previewImage = sourceSurface.CreateAliasedBitmap();
            ImageResource imageResource = ImageResource.FromImage(previewImage);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, imageResource);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "angle (degrees)");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "wide ...                                                      ...tall");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "exponent");      // type of shape
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "size");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "line properties");
            PropertyControlInfo Amount6Control = configUI.FindControlForPropertyName(PropertyNames.Amount6);
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option1, "primary color");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option2, "secondary color");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option3, "transparent");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option4, "source image");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option5, "inverted source");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option6, "blue");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option7, "cyan");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option8, "green");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option9, "yellow");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option10, "red");
            Amount6Control.SetValueDisplayName(Amount6Options.Amount6Option11, "magenta");

            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "background properties");
            PropertyControlInfo Amount7Control = configUI.FindControlForPropertyName(PropertyNames.Amount7);
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option1, "source image");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option2, "transparent");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option3, "secondary color");
            Amount7Control.SetValueDisplayName(Amount7Options.Amount7Option4, "primary color");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "line width");
            // With no display name there is no heading above the checkbox; the Description text
            // labels the box itself.
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "solid middle");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.Description, "smoothing");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Copies every property into its field so Render reads plain fields rather than the
            // token.
            Amount1  = newToken.GetProperty<DoubleVectorProperty  >(PropertyNames.Amount1 ).Value;
            Amount2  = newToken.GetProperty<DoubleProperty        >(PropertyNames.Amount2 ).Value;
            Amount3  = newToken.GetProperty<DoubleProperty        >(PropertyNames.Amount3 ).Value;
            Amount4  = newToken.GetProperty<DoubleProperty        >(PropertyNames.Amount4 ).Value;
            Amount5  = newToken.GetProperty<DoubleProperty        >(PropertyNames.Amount5 ).Value;
            // The choice value is the boxed enum; unboxing it as int gives the member's position,
            // which the byte keeps for Render's switch statements.
            Amount6  = (byte)(int) newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount6 ).Value;
            Amount7  = (byte)(int) newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount7 ).Value;
            Amount8  =        newToken.GetProperty<Int32Property          >(PropertyNames.Amount8 ).Value;
            Amount9  =        newToken.GetProperty<BooleanProperty        >(PropertyNames.Amount9 ).Value;
            Amount10 =        newToken.GetProperty<BooleanProperty        >(PropertyNames.Amount10).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Squirkle                                         Oct 2012 Sample Author";

            base.OnCustomizeConfigUIWindowProperties(props);
        }

        public enum Amount6Options
        {
            Amount6Option1,
            Amount6Option2,
            Amount6Option3,
            Amount6Option4,
            Amount6Option5,
            Amount6Option6,
            Amount6Option7,
            Amount6Option8,
            Amount6Option9,
            Amount6Option10,
            Amount6Option11,
        }

        public enum Amount7Options
        {
            Amount7Option1,
            Amount7Option2,
            Amount7Option3,
            Amount7Option4,
        }

        /// <summary>
        /// The host splits the work into rectangles and may call this for different slices; each
        /// rectangle is rendered independently from src into dst.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Renders one rectangle: geometry and colour options are set up once, then each pixel's
        /// distance from the shape decides whether it gets the background, the line colour or a
        /// blend.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // put the shape in middle of selection or image.

            // setup colors
            ColorBgra primaryColor = EnvironmentParameters.PrimaryColor;
            ColorBgra secondaryColor = EnvironmentParameters.SecondaryColor;

            // setup the render enviroment and other variables we need
            ColorBgra pixel;   // reused
            // Geometry comes from the whole selection bounds, not from rect, so every rectangle
            // computes the same centre and size and the pieces join seamlessly.
            Rectangle boundingBox = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt ();

            int width_selection;
            int height_selection;

            // Right and Bottom are exclusive, so these differences give the width and height in
            // pixels.
            height_selection = boundingBox.Bottom - boundingBox.Top;
            width_selection  = boundingBox.Right - boundingBox.Left;

            // The available_drawing_space choses the larger dimension of the selection

            int available_drawing_space = height_selection;
            if (height_selection < width_selection) available_drawing_space = width_selection;

            double pi    = System.Math.PI;
            // Degrees to radians as degrees times pi/180; for example 45 gives about 0.785.
            double angle = Amount2 * pi / 2 / 90.0; // convert angle to radians, not degrees
            double sin_a = System.Math.Sin(angle);
            // sin_b equals cos(angle) and cos_b equals sin(angle), so the pair of formulas below
            // form a standard rotation.
            double sin_b = System.Math.Sin(pi/2 - angle);
            double cos_a = System.Math.Cos(angle);
            double cos_b = System.Math.Cos(pi/2 - angle);

            // Integer division halves first, so width 201 gives 100. Example: selection Left 10,
            // width 200, slider 0.5 gives xr = 100 * 1.5 = 150 and xr_int = 160.
            double xr = width_selection  / 2 * (1 + Amount1.First);  // x middle sliders  xr = x radius line midpoint to left or right defines x axis
            double ry = height_selection / 2 * (1 + Amount1.Second); // y middle = yr = y radius line midpoint to top or bottom defines y axis

            int xr_int = (int) (boundingBox.Left + xr);
            int ry_int = (int) (boundingBox.Top  + ry);

            // Example: Amount3 = -0.5 gives wide 0.5 and tall 1.5, halving x distances so the
            // shape reaches twice as far sideways and a third as far vertically. At either end one
            // factor is zero, which drops that axis from the distance and turns the shape into a
            // straight band.
            double wide = 1.0 + Amount3; // eccentricity of the ellipse
            double tall = 1.0 - Amount3;

            double exponent = Amount4;

            // Example: a 400 by 300 selection with Amount5 = 2 gives size (int)(2 * 400 / 10) = 80
            // pixels.
            int size = (int)(Amount5 * available_drawing_space / 10.0);

            int line_width = Amount8;
            // Keeps size - line_width at zero or more so the ring's inner edge never passes the
            // centre; size 5 with width 10 becomes a band from 0 to 10.
            if(line_width >= size) line_width = size;

            int blue, green, red, alpha;

            // These hold the line colour per channel. They start as the primary colour, so an
            // unknown Amount6 index keeps it through the default branch.
            int blue_choice   = primaryColor.B;
            int green_choice  = primaryColor.G;
            int red_choice    = primaryColor.R;
            int alpha_choice  = primaryColor.A;
            // These hold the background colour.
            int blue_choice2  = secondaryColor.B;
            int green_choice2 = secondaryColor.G;
            int red_choice2   = secondaryColor.R;
            int alpha_choice2 = secondaryColor.A;

            for (int yy = rect.Top; yy < rect.Bottom; ++yy)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    // The source pixel is read every time because the source and inverted-source
                    // line options and the source backgrounds use this pixel's own colour.
                    pixel = src[x, yy];       // the original pixel from the image being processed
                    blue = pixel.B;
                    green = pixel.G;
                    red = pixel.R;
                    alpha = pixel.A;

                    // Seting up the line colors
                    switch (Amount6)
                    {
                        case 0: // primary color line
                            blue_choice   = primaryColor.B;
                            green_choice  = primaryColor.G;
                            red_choice    = primaryColor.R;
                            alpha_choice  = primaryColor.A;
                            break;
                        case 1: // secondary color line
                            blue_choice   = secondaryColor.B;
                            green_choice  = secondaryColor.G;
                            red_choice    = secondaryColor.R;
                            alpha_choice  = secondaryColor.A;
                            break;
                        case 2: // transparent line
                            blue_choice   = 0;
                            green_choice  = 0;
                            red_choice    = 0;
                            alpha_choice  = 0;
                            break;
                        // The line takes the source colour, so it only stands out where the
                        // background option differs from the source.
                        case 3: // source image line
                            blue_choice   = blue;
                            green_choice  = green;
                            red_choice    = red;
                            alpha_choice  = alpha;
                            break;
                        // Alpha is forced to fully opaque whatever the source alpha.
                        case 4: // inverted source line
                            blue_choice   = 255 - blue;
                            green_choice  = 255 - green;
                            red_choice    = 255 - red;
                            alpha_choice  = 255;
                            break;
                        case 5: // blue line
                            blue_choice   = 255;
                            green_choice  = 0;
                            red_choice    = 0;
                            alpha_choice  = 255;
                            break;
                        case 6: // cyan line
                            blue_choice   = 255;
                            green_choice  = 255;
                            red_choice    = 0;
                            alpha_choice  = 255;
                            break;
                        case 7: // green line
                            blue_choice   = 0;
                            green_choice  = 255;
                            red_choice    = 0;
                            alpha_choice  = 255;
                            break;
                        case 8: // yellow line
                            blue_choice   = 0;
                            green_choice  = 255;
                            red_choice    = 255;
                            alpha_choice  = 255;
                            break;
                        case 9: // red line
                            blue_choice   = 0;
                            green_choice  = 0;
                            red_choice    = 255;
                            alpha_choice  = 255;
                            break;
                        case 10: // magenta line
                            blue_choice   = 255;
                            green_choice  = 0;
                            red_choice    = 255;
                            alpha_choice  = 255;
                            break;
                        default:
                            break;
                    }

                    // Setting up the background colors
                    switch (Amount7)
                    {
                        case 0: // source background
                            blue_choice2  = blue;
                            green_choice2 = green;
                            red_choice2   = red;
                            alpha_choice2 = alpha;
                            break;
                        // Keeps the source RGB but makes alpha zero, so pixels off the shape turn
                        // fully transparent while smoothing blends still draw their RGB from the
                        // source.
                        case 1: // background color = transarent
                            blue_choice2  = blue;
                            green_choice2 = green;
                            red_choice2   = red;
                            alpha_choice2 = 0;
                            break;
                        case 2: // secondary color background
                            blue_choice2  = secondaryColor.B;
                            green_choice2 = secondaryColor.G;
                            red_choice2   = secondaryColor.R;
                            alpha_choice2 = secondaryColor.A;
                            break;
                        case 3: // primary color background
                            blue_choice2  = primaryColor.B;
                            green_choice2 = primaryColor.G;
                            red_choice2   = primaryColor.R;
                            alpha_choice2 = primaryColor.A;
                            break;
                    }

                    // this is the background color
                    blue = blue_choice2;
                    green = green_choice2;
                    red = red_choice2;
                    alpha = alpha_choice2;

                    // now let's do the math
                    int x3 = x - xr_int;                  // cartetian differences
                    // Negating turns screen rows, which grow downward, into Cartesian y, which
                    // grows upward.
                    int y3 = -(yy - ry_int);              // cartetian differences

                    // Correct the x and the y for rotation of the shape
                    double x2 = ((x3 * cos_a) + (-y3 * cos_b)) * wide; // also account for the short x axis
                    double y2 = ((x3 * sin_a) + ( y3 * sin_b)) * tall; // also account for the "short" y axis

                    // drawing type
                    double dpx = System.Math.Pow(System.Math.Abs(x2), exponent);
                    double dpy = System.Math.Pow(System.Math.Abs(y2), exponent);

                    // drawing line variables
                    int size1  = size + line_width;
                    int size2  = size - line_width;
                    int size3  = size + line_width + 1;
                    int size4  = size - line_width - 1;
                    // fsb is the p-norm distance (|x|^p + |y|^p)^(1/p); its contour at size is a
                    // superellipse: p = 2 an ellipse, p = 1 a diamond, large p near a rectangle, p
                    // below 1 a concave star. Example with p = 2, x2 = 60 and y2 = 80 gives 100.
                    double fsb = System.Math.Pow(dpx + dpy, 1.0 / exponent);

                    // Ring mode: example size 80 with line width 10 colours every pixel with 70 <=
                    // fsb <= 90.
                    if (false == Amount9 && fsb >= (size2) && fsb <= (size1)) // draw the line of the shape
                    {
                        blue = blue_choice;
                        green = green_choice;
                        red = red_choice;
                        alpha = alpha_choice;
                    }

                    // Solid mode fills from the centre out to the line's outer edge, so the band
                    // and the inside share the line colour.
                    if (Amount9 && fsb <= size1)    // draw on the middle side ("solid middle")
                    {
                        blue = blue_choice;
                        green = green_choice;
                        red = red_choice;
                        alpha = alpha_choice;
                    }

                    // draw the antialiased edge
                    if (Amount10)// If we are doing smoothing smooth
                    {
                        // haa is the fraction of fsb above its whole part; size1 is an integer, so
                        // in the outer fringe haa equals fsb - size1, except at exactly size3
                        // where it drops to 0.
                        double haa  = fsb - (int) fsb;
                        double haa2 = 1.0 - haa;
                        // Outer fringe, one pixel wide, in both modes: with size1 = 90, fsb =
                        // 90.25 gives 0.75 line plus 0.25 background, fading outward.
                        if (fsb <= size3 && fsb > size1)
                        {
                            blue = (int) (haa2 * blue_choice  + haa * blue_choice2);
                            green = (int) (haa2 * green_choice + haa * green_choice2);
                            red = (int) (haa2 * red_choice   + haa * red_choice2);
                            alpha = (int) (haa2 * alpha_choice + haa * alpha_choice2);
                        }
                        // Inner fringe, ring mode only since a solid shape has no inner edge: with
                        // size2 = 70, fsb = 69.25 gives 0.25 line plus 0.75 background, fading
                        // toward the centre.
                        if (false == Amount9 && fsb < (size2) && fsb >= (size4))
                        {
                            blue = (int) (haa  * blue_choice  + haa2 * blue_choice2);
                            green = (int) (haa  * green_choice + haa2 * green_choice2);
                            red = (int) (haa  * red_choice   + haa2 * red_choice2);
                            alpha = (int) (haa  * alpha_choice + haa2 * alpha_choice2);
                        }
                    }
                    // Clamping bounds each channel to 0..255 before the colour is built.
                    pixel = ColorBgra.FromBgra(
                        Int32Util.ClampToByte(blue), Int32Util.ClampToByte(green),
                        Int32Util.ClampToByte(red), Int32Util.ClampToByte(alpha));

                    // Only dst is written, so src keeps its original pixels for every other read.
                    dst[x, yy] = pixel;
                }
            }
        }
    }
}
