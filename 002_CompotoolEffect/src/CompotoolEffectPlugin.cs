/*
 * A Paint.NET effect that draws composition guides on a frame of chosen aspect ratio, size and
 * position inside the selection, and can straighten and crop the image. Paint.NET builds the
 * dialog from OnCreatePropertyCollection and OnCreateConfigUI, copies the chosen values into the
 * private fields in OnSetRenderInfo, then calls OnRender, which hands each rectangle to Render.
 * Render works pixel by pixel. It samples the source rotated about the selection centre through
 * rotpix, darkens everything outside the frame and tints the pixels that fall on the chosen guide
 * lines. When the last checkbox is set it skips the guides, fills the selection's top-left block
 * with the rotated frame contents sampled by movedpix, and makes the rest transparent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace CompotoolEffect
{
    /// <summary>
    /// Points the host at the PluginSupportInfo type for the plugin's support information.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Compotool")]
    public class CompotoolEffectPlugin : PropertyBasedEffect
    {

        /// <summary>
        /// Menu and dialog name, passed to the base constructor.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Compo tool";
            }
        }

        /// <summary>
        /// Loads the embedded compotool.png resource, found relative to this type's namespace; each
        /// read creates a new Bitmap.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(CompotoolEffectPlugin), "compotool.png");
            }
        }

        /// <summary>
        /// Keys of the nine dialog properties; OnCreatePropertyCollection, OnCreateConfigUI and
        /// OnSetRenderInfo all address the controls through these names.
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
        /// Preset aspect ratios for the Amount4 list. Render reads its aspects array by the chosen
        /// option's position, so these members, the display names in OnCreateConfigUI and that
        /// array must keep the same order and count (30).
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
            Amount4Option8,
            Amount4Option9,
            Amount4Option10,
            Amount4Option11,
            Amount4Option12,
            Amount4Option13,
            Amount4Option14,
            Amount4Option15,
            Amount4Option16,
            Amount4Option17,
            Amount4Option18,
            Amount4Option19,
            Amount4Option20,
            Amount4Option21,
            Amount4Option22,
            Amount4Option23,
            Amount4Option24,
            Amount4Option25,
            Amount4Option26,
            Amount4Option27,
            Amount4Option28,
            Amount4Option29,
            Amount4Option30,
        }

        /// <summary>
        /// Grid types for the Amount7 list. Render tests the option's position against 0 to 9; the
        /// eleventh member, position 10, matches no test, so no guides are drawn for it.
        /// </summary>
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
        }


        /// <summary>
        /// Registers the effect in the Photo submenu; EffectFlags.Configurable makes the host show
        /// the dialog built below.
        /// </summary>
        public CompotoolEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Photo, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Render-time copies of the dialog values, filled by OnSetRenderInfo before rendering.
        /// Amount4 and Amount7 hold the position of the chosen list option.
        /// </summary>
        private double Amount2;
        private byte Amount4;
        private bool Amount5;
        private byte Amount7;
        private double Amount8;
        private bool Amount9;
        /// <summary>
        /// These start values equal the property defaults and are replaced in OnSetRenderInfo.
        /// </summary>
        private Pair<double, double> Amount1 = Pair.Create(0.0, 0.0);
        private double Amount3 = 1.618;
        private double Amount6 = 50.0;

        /// <summary>
        /// Sets each control's default and range. Amount1 is an X/Y pair in -1..1 for the frame
        /// centre, Amount2 the rotation in degrees, Amount3 the custom ratio, Amount6 the frame
        /// size in percent, and Amount8 the horizon offset in percent of the frame half-height.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(+1.0, +1.0)));
            props.Add(new DoubleProperty(PropertyNames.Amount2, 0.0, -180.0, 180.0));
            props.Add(new DoubleProperty(PropertyNames.Amount3, 1.618, 0.1, 10));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, 0, false));
            props.Add(new BooleanProperty(PropertyNames.Amount5, false));
            props.Add(new DoubleProperty(PropertyNames.Amount6, 50.0, 1.0, 100.0));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount7Options>(PropertyNames.Amount7, 0, false));
            props.Add(new DoubleProperty(PropertyNames.Amount8, 0.0, -100.0, 100.0));
            props.Add(new BooleanProperty(PropertyNames.Amount9, false));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            // Amount1 appears as a position picker; the step sizes below apply to each axis
            // separately.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "position");

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // The picker's background is the current source image, turned into an ImageResource.
            Surface sourceSurface = this.EnvironmentParameters.SourceSurface;
            Bitmap image = sourceSurface.CreateAliasedBitmap();

            ImageResource img1 = ImageResource.FromImage(image);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, img1);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "variable aspect ratio");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            // These labels must line up with Amount4Options and with the aspects array in Render.
            // Positions 0 and 1 are replaced there by the slider value and by the selection's own
            // ratio.
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "preset aspect ratios ");
            PropertyControlInfo amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "from slider");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "as original");

            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "1.000 Square");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option4, "1.150 MovieTone");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option5, "1.333 (4:3) VGA/video");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option6, "1.370 35mm full screen");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option7, "1.414 Paper ISO 216");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option8, "1.430 Imax");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option9, "1.500 (3:2) 35mm film, Iphone");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option10, "1.555 (14:9) Widescreen commercials");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option11, "1.600 (16:10) Widescreen computer monitors");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option12, "1.618 Phi / Golden Ratio");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option13, "1.666 (5:3, 15:9) Super 16mm film");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option14, "1.750 Early 35mm widescreen (MGM)");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option15, "1.777 (16:9) Widescreen TV, HD TV");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option16, "1.850 Widescreen film");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option17, "2.000 Superscope");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option18, "2.200 70mm standard");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option19, "2.210 Mpeg 2.20:1 movies");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option20, "2.333 'cinema' TV");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option21, "2.350 35mm anamorphic (pre 1970)");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option22, "2.370 (64:27) '21:9 cinema' display");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option23, "2.390 Widescreen film");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option24, "2.400 35mm anamorphic (1970+)");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option25, "2.550 CinemaScope");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option26, "2.590 Cinerama");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option27, "2.766 Ultra Panavision 70");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option28, "2.930 MGM camera 65");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option29, "4.000 PolyVision");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option30, "12.000 Circle Vision 360 (Disney)");

            // With an empty display name, the description is the only text beside the checkbox.
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "invert aspect ratio (for portrait layout)");

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "size (% of smallest side)");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            // Each label names the colour its guide gets from the tint in Render; the positions
            // must match the tests on Amount7 there.
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "grid type");
            PropertyControlInfo amount7Control = configUI.FindControlForPropertyName(PropertyNames.Amount7);

            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option1, "main grid");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option2, "centres & diagonals only (blue)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option3, "thirds (red)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option4, "golden section (yellow)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option5, "horizon (green double line)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option6, "inscribed ellipse (cyan)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option7, "golden ratio diagonals");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option8, "fifths grid(red)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option9, "horizontal parallels (to straighten horizon)");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option10, "vertical parallels");
            amount7Control.SetValueDisplayName(Amount7Options.Amount7Option11, "none");

            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "horizon height (parallel green line)");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            // Checkbox labelled by its description, as for Amount5.
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "tick before render (removes grid and outsides and moves to top left)");

            return configUI;
        }

        /// <summary>
        /// Copies every token value into the fields that Render reads. The list choices arrive as
        /// enum values, so they are cast to int and stored as a byte holding the option's position.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            Amount4 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount6).Value;
            Amount7 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount9).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets the dialog's title-bar text, then lets the base class apply the rest of the window
        /// settings.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Composition tool           Sam Example                  (Dec 2011)";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Renders rois[startIndex] through rois[startIndex + length - 1]; Render writes only the
        /// pixels inside the rectangle it is given.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
                return;

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Returns the colour that the selection, W by H pixels and rotated by angle radians about
        /// its centre, shows at (x, y). It uses bilinear interpolation of the four nearest source
        /// pixels.
        /// </summary>
        private ColorBgra rotpix(Surface src, int x, int y, int W, int H, double angle)
        {
            int r = 0;
            int g = 0;
            int b = 0;
            int a = 0;

            Rectangle rect;
            // The selection bounds are read again on every call; si and sj are the selection's
            // top-left corner.
            rect = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            int si = rect.Left;
            int sj = rect.Top;

            double u, v, xs, ys, qs, qt;

            // Rotating the destination offset by -angle finds which source point ends up at (x,
            // y).
            double cosa = Math.Cos(-angle);
            double sina = Math.Sin(-angle);
            // W / 2 and H / 2 are integer divisions, so odd sizes round the pivot down. For W =
            // 1001 the pivot is 500 pixels right of the selection's left edge.
            xs = x - si - W / 2;
            ys = y - sj - H / 2;
            // u and v are the source coordinates: the pivot plus the offset (xs, ys) rotated. With
            // angle 0, cosa is 1 and sina is 0, so u = x and v = y.
            u = (si + W / 2 + cosa * xs - sina * ys);
            v = (sj + H / 2 + cosa * ys + sina * xs);
            // Both the last column and the last row of the selection are excluded because the
            // bilinear step reads i + 1 and j + 1. Points outside this range keep r, g, b and a at
            // zero and come back as transparent black.
            if (u >= si && u < (si + W - 1) && v >= sj && v < (sj + H - 1))
            {
                // i and j are the top-left of the 2×2 block, and qs and qu are the fractions
                // toward the right and lower neighbours. For u = 10.25 and v = 20.5 the weights
                // are 0.375 for TL and BL and 0.125 for TR and BR.
                int i = (int)(u);
                int j = (int)(v);
                qs = u - i;
                qt = 1 - qs;
                double qu = v - j;
                double qv = 1 - qu;

                ColorBgra TL = src[i, j];
                ColorBgra TR = src[i + 1, j];
                ColorBgra BL = src[i, j + 1];
                ColorBgra BR = src[i + 1, j + 1];

                // Each channel is blended along x on both rows, then along y; the cast truncates
                // rather than rounds.
                b = (int)(((TL.B * qt + TR.B * qs) * qv + (BL.B * qt + BR.B * qs) * qu));
                g = (int)(((TL.G * qt + TR.G * qs) * qv + (BL.G * qt + BR.G * qs) * qu));
                r = (int)(((TL.R * qt + TR.R * qs) * qv + (BL.R * qt + BR.R * qs) * qu));
                a = (int)(((TL.A * qt + TR.A * qs) * qv + (BL.A * qt + BR.A * qs) * qu));
            }

            return ColorBgra.FromBgra((byte)b, (byte)g, (byte)r, (byte)a);
        }

        /// <summary>
        /// Samples the source so that output pixel (0,0), counted from the top-left corner of the
        /// selection rect, lands on the top-left corner of the rotated frame. The result is the
        /// straightened crop, shifted to the top left of the selection.
        /// </summary>
        private ColorBgra movedpix(Surface src, int x, int y, Rectangle rect, int W, int H, int nW, int nH, double angle)
        {

            // The channels stay zero, so the pixel is transparent black, when the sample lands
            // outside the selection minus its last row and column.
            int r = 0;
            int g = 0;
            int b = 0;
            int a = 0;

            double u, v, qs, qt;

            double cosa = Math.Cos(-angle);
            double sina = Math.Sin(-angle);
            // movex and movey place the frame centre chosen by Amount1, measured from the
            // selection's left and top edges. movedx and movedy are its offset from the selection
            // centre, the same shift Render applies to centrex and centrey. For W = 1000 and
            // Amount1.First = 0.5, movex is 750 and movedx is 250.
            double movex = (Amount1.First + 1) * (W / 2);
            double movey = (Amount1.Second + 1) * (H / 2);
            double movedx = movex - W / 2;
            double movedy = movey - H / 2;
            double dist = Math.Sqrt(movedx * movedx + movedy * movedy);
            // Atan2 takes the x offset first, so dialangle is measured from the y axis. rotx and
            // roty are then the offset rotated by angle, which is where rotpix samples the frame
            // centre in the source. With angle 0 they equal movedx and movedy.
            double dialangle = Math.Atan2(movedx, movedy);
            double rotx = dist * Math.Sin(dialangle + angle);
            double roty = dist * Math.Cos(dialangle + angle);

            // Starting from the rotated frame centre, the rotated half-extents (nW, nH) are
            // subtracted to reach the frame's top-left corner, then (x, y) is added along the
            // rotated axes. With angle 0 this gives u = rect.Left + W/2 + movedx - nW + x.
            u = (rect.Left + (W / 2) + rotx - (cosa * nW - sina * nH) + x * cosa - y * sina);
            v = (rect.Top + (H / 2) + roty - (cosa * nH + sina * nW) + y * cosa + x * sina);
            // Same bounds test and bilinear blend as in rotpix.
            if (u >= rect.Left && u < (rect.Left + W - 1) && v >= rect.Top && v < (rect.Top + H - 1))
            {
                int i = (int)(u);
                int j = (int)(v);
                qs = u - i;
                qt = 1 - qs;
                double qu = v - j;
                double qv = 1 - qu;

                ColorBgra TL = src[i, j];
                ColorBgra TR = src[i + 1, j];
                ColorBgra BL = src[i, j + 1];
                ColorBgra BR = src[i + 1, j + 1];

                b = (int)(((TL.B * qt + TR.B * qs) * qv + (BL.B * qt + BR.B * qs) * qu));
                g = (int)(((TL.G * qt + TR.G * qs) * qv + (BL.G * qt + BR.G * qs) * qu));
                r = (int)(((TL.R * qt + TR.R * qs) * qv + (BL.R * qt + BR.R * qs) * qu));
                a = (int)(((TL.A * qt + TR.A * qs) * qv + (BL.A * qt + BR.A * qs) * qu));
            }

            return ColorBgra.FromBgra((byte)b, (byte)g, (byte)r, (byte)a);
        }

        /// <summary>
        /// Writes each pixel of rect from the rotated sample, the frame mask, the guide tints and
        /// the crop mode. All sizes and centres come from the selection, not from rect.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra CurrentPixel;
            Rectangle selection;
            selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            // H is the selection height and W its width. All frame sizes and centres are derived
            // from the selection bounds, not from the whole image.
            int H = selection.Bottom - selection.Top;
            int W = selection.Right - selection.Left;

            int b, g, r, a;
            // gold is the golden-section fraction and goldm its complement, about 0.382; together
            // they place the golden lines inside the frame.
            double gold = 0.618034;
            double goldm = 1 - gold;
            double ratio = 1.0;
            // Entries are width-to-height ratios indexed by the Amount4 option position.
            double[] aspects = // should match combo box in configUI the first three should be custom/#, as original, 1:1
            {
                1.000, //from slider
                1.000, //as original
                1.000, //square

                1.150,//MovieTone
                1.333,//4/3 VGA
                1.370,//35mm full screen
                1.414,//paper iso 216
                1.430,//IMAX
                1.500,//3/2 35 mm film, ipod,
                1.555,//widescreen TV
                1.600,//16/10 or 8/5 widescreen computer monitors
                1.618,//phi
                1.666,//5/3 or 15/9 super 16mm film
                1.750,//early 35mm widescreen MGM
                1.777,//16/9 widescreen HD TV
                1.850,//widescreen film
                2.00,//super scope
                2.20,//70 mm standard
                2.21,//mpeg 2.20:1 movies
                2.333,//'cinema' TV
                2.35,//35 mm anamorphic Pre 1970
                2.370000,//64:27 '21:9 cinema'
                2.390,//widescreen film
                2.400000,//35 mm anamorphic 1970+
                2.550,//CinemaScope
                2.590,//CInerama
                2.766,//Ultra Panavision 70
                2.930,//MGM camera 65
                4.000,//PolyVision
                12.00,//Circle vision disney
            };

            // Positions 0 and 1 hold placeholders that the next two tests replace.
            ratio = aspects[Amount4];

            if (Amount4 == 0)
                ratio = Amount3;

            // For a 1200 × 800 selection the ratio is 1.5.
            if (Amount4 == 1)
                ratio = (double)W / H;

            // Inverting gives a portrait frame: 1.5 becomes about 0.667.
            if (Amount5 == true)
                ratio = 1 / ratio;

            // The frame size is based on the selection height. For H = 1000, ratio = 1.5 and size
            // 50 %, the frame is 750 × 500. It is not clamped, so a wide ratio can make the frame
            // wider than the image.
            int customw = (int)((ratio * H) * (Amount6 / 100.00));
            int customh = (int)((H) * Amount6 / 100.00);
            // For a portrait selection the width is the base instead. For W = 600, ratio = 1.5
            // and 50 %, the frame is 300 × 200.
            if (H > W)
            {
                customw = (int)((W) * (Amount6 / 100.00));
                customh = (int)((1 / ratio) * (W) * (Amount6 / 100.00));
            }
            // Integer half-sizes; the frame spans -cxhalf..cxhalf and -cyhalf..cyhalf around its
            // centre.
            int cxhalf = customw / 2;
            int cyhalf = customh / 2;

            // Amount8, from -100 to 100, places the horizon between the frame's bottom and top
            // edges. With cyhalf = 250 and 50 %, it sits 125 px above the centre, because y points
            // up.
            int horizonlevel = (int)((Amount8 / 100) * cyhalf);

            double pi = Math.PI;
            double x, y;

            // Lines are 1 px per 1000 px of the relevant side and never thinner than 1. For W =
            // 3500 they are 3 px.
            int linethickness = W / 1000;
            if (customh > customw)
                linethickness = H / 1000;
            if (linethickness < 1)
                linethickness = 1;
            // Double thickness, used only for the upper band of the steep golden-ratio diagonals.
            int linecross = 2 * linethickness;

            // Degrees to radians: -180..180 becomes -pi..pi.
            double angle = Amount2 / 180 * pi;

            // The frame centre moves by up to half the selection in each direction. Because j
            // grows downward, Amount1.Second = 1 moves it to the bottom. For H = 800 and 0.5,
            // centrey is 200 px below the selection centre.
            double centrexshift = (W / 2) * Amount1.First;
            double centreyshift = (H / 2) * Amount1.Second;
            int centrex = (int)(selection.Left + W / 2 + centrexshift);
            int centrey = (int)(selection.Top + H / 2 + centreyshift);

            for (int j = rect.Top; j < rect.Bottom; j++)
            {
                for (int i = rect.Left; i < rect.Right; i++)
                {
                    CurrentPixel = src[i, j];
                    b = CurrentPixel.B;
                    g = CurrentPixel.G;
                    r = CurrentPixel.R;
                    a = CurrentPixel.A;

                    // Frame coordinates: x runs right and y runs up from the frame centre, which
                    // keeps the guide tests below symmetric.
                    x = i - centrex;
                    y = -(j - centrey);

                    // The colour shown is the rotated sample, and the guides are drawn on it
                    // without rotation.
                    CurrentPixel = rotpix(src, i, j, W, H, angle);
                    b = CurrentPixel.B;
                    g = CurrentPixel.G;
                    r = CurrentPixel.R;
                    a = CurrentPixel.A;

                    // Outside the frame each colour channel loses 50 and alpha becomes 255, so 120
                    // becomes 70. Values under 50 are clamped to 0 at the end, which turns
                    // transparent samples outside the rotated image into opaque black.
                    if (x > cxhalf || x < -cxhalf || y > cyhalf || y < -cyhalf)
                    {
                        b = b - 50;
                        g = g - 50;
                        r = r - 50;
                        a = 255;
                    }
                    else
                    {
                        // Guides are drawn only inside the frame and only when crop mode is off.
                        if (Amount9 == false)
                        {
                            // The centre cross and corner diagonals are drawn for positions 0, 1,
                            // 2 and 7.
                            if (Amount7 == 0 || Amount7 == 1 || Amount7 == 7 || Amount7 == 2)
                            {
                                // diagslope is the slope of the frame's diagonals. slopexadj +
                                // slopeyadj is a horizontal shift that widens each diagonal into a
                                // band about linethickness wide.
                                double diagslope = (double)customh / customw;
                                double diagangle = Math.Atan(diagslope);
                                double slopexadj = Math.Cos(diagangle) * linethickness;
                                double slopeyadj = Math.Sin(diagangle) * linethickness;

                                // A pixel is on a diagonal band when diagslope lies between the
                                // slopes seen from x shifted left and right. For a 750 × 500 frame
                                // with thickness 1 the shift is about 1.39. At (300, 200) the two
                                // slopes are about 0.664 and 0.670, which straddle 0.667.
                                double tiltslope = Math.Abs(y / (x + slopexadj + slopeyadj));
                                double tiltslope2 = Math.Abs(y / (x - slopexadj - slopeyadj));
                                // The first two tests give the vertical and horizontal centre
                                // lines, each 2·linethickness - 1 pixels wide.
                                if (((x > -linethickness) && (x < linethickness)) || ((y > -linethickness) && (y < linethickness)) || ((tiltslope2 > diagslope && tiltslope < diagslope) || (tiltslope2 < diagslope && tiltslope > diagslope)))
                                {
                                    // The tint inverts each channel against 255, but uses 351 for
                                    // the guide's own colour channel so that channel stays strong.
                                    // A grey of 128 becomes 223, 127, 127 in blue, green and red;
                                    // results above 255 are clamped at the end.
                                    b = 351 - b;
                                    g = 255 - g;
                                    r = 255 - r;
                                    a = 255;
                                    // When the destination pixel here has alpha below 255, the
                                    // line is painted opaque black instead. dst[i, j] is written
                                    // only at the end of this iteration, so this reads what the
                                    // destination held before. Every guide below repeats this
                                    // check.
                                    if (dst[i, j].A < 255)
                                    {
                                        b = 000;
                                        g = 000;
                                        r = 000;
                                        a = 255;
                                    }
                                }
                            }

                            // Thirds lines for positions 0 and 2.
                            if (Amount7 == 0 || Amount7 == 2)
                            {
                                // The frame is 2·cxhalf wide, so lines at ±cxhalf/3 cut it into
                                // thirds. For customw = 750, cxhalf is 375 and the lines sit at x
                                // = ±125, which is 250 and 500 px from the left edge.
                                int cxthird = cxhalf / 3;
                                int cythird = cyhalf / 3;

                                if ((x > -(cxthird + linethickness)) && (x < -(cxthird - linethickness)) || (x > (cxthird - linethickness)) && (x < (cxthird + linethickness)) || (y > -(cythird + linethickness)) && (y < -(cythird - linethickness)) || (y > (cythird - linethickness)) && (y < (cythird + linethickness)))
                                {
                                    // Red tint: the red channel uses 351.
                                    b = 255 - b;
                                    g = 255 - g;
                                    r = 351 - r;
                                    a = 255;
                                    if (dst[i, j].A < 255)
                                    {
                                        b = 000;
                                        g = 000;
                                        r = 000;
                                        a = 255;
                                    }
                                }
                            }

                            // Golden-section lines for positions 0, 3 and 6.
                            if (Amount7 == 3 || Amount7 == 0 || Amount7 == 6)
                            {
                                // The lines sit goldm and gold of the frame size from the left and
                                // bottom edges. For customw = 1000 they are at x ≈ -118 and +118.
                                if (((x > (-cxhalf + goldm * customw - linethickness)) && (x < (-cxhalf + goldm * customw + linethickness))) || ((x > (-cxhalf + gold * customw - linethickness)) && (x < (-cxhalf + gold * customw + linethickness))) ||
                                    ((y > (-cyhalf + goldm * customh - linethickness)) && (y < (-cyhalf + goldm * customh + linethickness))) || ((y > (-cyhalf + gold * customh - linethickness)) && (y < (-cyhalf + gold * customh + linethickness))))

                                {
                                    // Yellow tint: green and red use 351.
                                    b = 255 - b;
                                    g = 351 - g;
                                    r = 351 - r;
                                    a = 255;
                                    if (dst[i, j].A < 255)
                                    {
                                        b = 000;
                                        g = 000;
                                        r = 000;
                                        a = 255;
                                    }
                                }
                            }

                            // Horizon guide for positions 0 and 4.
                            if (Amount7 == 4 || Amount7 == 0)
                            {
                                // Two bands, each 2·linethickness wide and starting
                                // 2·linethickness from horizonlevel, leave a gap that marks the
                                // horizon itself. For thickness 1 and level 0 the bands are y in
                                // (-4, -2] and (2, 4].
                                if (y > horizonlevel - linethickness * 4 && y <= horizonlevel - linethickness * 2 || y > horizonlevel + linethickness * 2 && y <= horizonlevel + linethickness * 4)
                                {
                                    b = 255 - b;
                                    g = 351 - g;
                                    r = 255 - r;
                                    a = 255;
                                    if (dst[i, j].A < 255)
                                    {
                                        b = 000;
                                        g = 000;
                                        r = 000;
                                        a = 255;
                                    }
                                }
                            }

                            // Inscribed ellipse for positions 0, 2, 5 and 7.
                            if (Amount7 == 5 || Amount7 == 0 || Amount7 == 7 || Amount7 == 2)
                            {
                                // Scaling y by ratio turns the ellipse into a circle of radius
                                // cxhalf. The frame height is about width / ratio in both sizing
                                // branches, so the ellipse touches all four frame edges. A pixel
                                // is on the band when its scaled distance is within linethickness
                                // of cxhalf.
                                double dpyth = Math.Sqrt((x * x + (y * ratio) * (y * ratio)));
                                if ((dpyth <= cxhalf + linethickness) && (dpyth > cxhalf - linethickness))
                                {
                                    b = 351 - b;
                                    g = 351 - g;
                                    r = 255 - r;
                                    a = 255;
                                    if (dst[i, j].A < 255)
                                    {
                                        b = 000;
                                        g = 000;
                                        r = 000;
                                        a = 255;
                                    }
                                }
                            }

                            // Golden-ratio diagonals, for position 6 only. Here y + cyhalf is the
                            // height above the frame's bottom edge and x + cxhalf the distance
                            // from its left edge.
                            if (Amount7 == 6)
                            {
                                double aspect = (double)customh / customw;
                                double angaspect = Math.Atan(aspect);
                                double xadj = Math.Cos(angaspect) * linethickness;
                                double yadj = Math.Sin(angaspect) * linethickness;

                                double tiltslope = Math.Abs(y / (x + xadj + yadj));
                                double tiltslope2 = Math.Abs(y / (x - xadj - yadj));

                                // midslope rises the full frame height over goldm of the width;
                                // midslope2 rises goldm of the height over the full width. For a
                                // 750 × 500 frame (375, 250), midslope ≈ 1.745 and midslope2 ≈
                                // 0.255.
                                double midslope = cyhalf / (cxhalf * goldm);
                                double midslope2 = cyhalf * goldm / cxhalf;

                                // Steep lines rise from each bottom corner, and from gold of the
                                // width in from it, to the top edge. Shallow lines cross the frame
                                // from each bottom corner and from gold of the height up the same
                                // side. Steep bands reach linecross above the line and
                                // linethickness below it; shallow bands reach linethickness on
                                // both sides.
                                if ((y + cyhalf) > (midslope * (x + cxhalf)) - linethickness && (y + cyhalf) < (midslope * (x + cxhalf)) + linecross || (y + cyhalf) > (midslope * (x + cxhalf - gold * customw)) - linethickness && (y + cyhalf) < (midslope * (x + cxhalf - gold * customw)) + linecross ||
                                    (y + cyhalf) > (midslope * (-x + cxhalf)) - linethickness && (y + cyhalf) < (midslope * (-x + cxhalf)) + linecross || (y + cyhalf) > (midslope * (-x + cxhalf - gold * customw)) - linethickness && (y + cyhalf) < (midslope * (-x + cxhalf - gold * customw)) + linecross ||
                                    (y + cyhalf) > (midslope2 * (x + cxhalf)) - linethickness && (y + cyhalf) < (midslope2 * (x + cxhalf)) + linethickness || (y + cyhalf) > (midslope2 * (-x + cxhalf)) - linethickness && (y + cyhalf) < (midslope2 * (-x + cxhalf)) + linethickness ||
                                    ((y + cyhalf) - customh * gold > (midslope2 * (x + cxhalf)) - linethickness && (y + cyhalf) - customh * gold < (midslope2 * (x + cxhalf)) + linethickness) || ((y + cyhalf) - customh * gold > (midslope2 * (-x + cxhalf)) - linethickness && (y + cyhalf) - customh * gold < (midslope2 * (-x + cxhalf)) + linethickness))
                                {
                                    // Tint with green from 300 and red from 321.
                                    b = 255 - b;
                                    g = 300 - g;
                                    r = 321 - r;
                                    a = 255;
                                    if (dst[i, j].A < 255)
                                    {
                                        b = 000;
                                        g = 000;
                                        r = 000;
                                        a = 255;
                                    }
                                }

                                // Amount7 is 6 inside this block, so this test passes and the
                                // frame's corner diagonals are drawn as well. They use the same
                                // band test as the centre diagonals.
                                if (Amount7 != 0)
                                {

                                    if (tiltslope2 > aspect && tiltslope < aspect || tiltslope2 < aspect && tiltslope > aspect)
                                    {
                                        b = 255 - b;
                                        g = 351 - g;
                                        r = 351 - r;
                                        a = 255;
                                        if (dst[i, j].A < 255)
                                        {
                                            b = 000;
                                            g = 000;
                                            r = 000;
                                            a = 255;
                                        }
                                    }
                                }
                            }

                            // Fifths grid for position 7.
                            if (Amount7 == 7)
                            {
                                // Lines at ±cxhalf/5 and ±3·cxhalf/5 divide the 2·cxhalf frame
                                // width into fifths; for cxhalf = 375 they fall at ±75 and ±225.
                                int cxquint = cxhalf / 5;
                                int cyquint = cyhalf / 5;

                                if ((x > -(cxquint + linethickness)) && (x < -(cxquint - linethickness)) || (x > -(cxquint * 3 + linethickness)) && (x < -(cxquint * 3 - linethickness)) || (x > (cxquint - linethickness)) && (x < (cxquint + linethickness)) || (x > (cxquint * 3 - linethickness)) && (x < (cxquint * 3 + linethickness)) ||
                                    (y > -(cyquint + linethickness)) && (y < -(cyquint - linethickness)) || (y > -(cyquint * 3 + linethickness)) && (y < -(cyquint * 3 - linethickness)) || (y > (cyquint * 3 - linethickness)) && (y < (cyquint * 3 + linethickness)) || (y > (cyquint - linethickness)) && (y < (cyquint + linethickness)))
                                {
                                    // Red-biased tint: blue and green from 200, red from 351.
                                    b = 200 - b;
                                    g = 200 - g;
                                    r = 351 - r;
                                    a = 255;
                                    if (dst[i, j].A < 255)
                                    {
                                        b = 000;
                                        g = 000;
                                        r = 000;
                                        a = 255;
                                    }
                                }
                            }

                            // Horizontal parallels for position 8: twenty band offsets, each drawn
                            // above and below the centre.
                            if (Amount7 == 8)
                            {
                                for (int hzant = 0; hzant < 20; hzant++)
                                {
                                    // Offsets are integer values cyhalf·k/20 for k = 0..19. For
                                    // cyhalf = 250 they are 0, 12, 25, 37 … 237, so the outermost
                                    // band stops short of the frame edge. A pixel inside two
                                    // different bands is tinted twice.
                                    int hzlines = (cyhalf * hzant) / 20;

                                    if ((y > -(hzlines + linethickness)) && (y < -(hzlines - linethickness)) || (y > (hzlines - linethickness)) && (y < (hzlines + linethickness)))
                                    {
                                        b = 200 - b;
                                        g = 200 - g;
                                        r = 351 - r;
                                        a = 255;
                                        if (dst[i, j].A < 255)
                                        {
                                            b = 000;
                                            g = 000;
                                            r = 000;
                                            a = 255;
                                        }
                                    }
                                }
                            }

                            // Vertical parallels for position 9, built the same way along x from
                            // cxhalf.
                            if (Amount7 == 9)
                            {
                                for (int vrant = 0; vrant < 20; vrant++)
                                {
                                    int vrlines = (cxhalf * vrant) / 20;

                                    if ((x > -(vrlines + linethickness)) && (x < -(vrlines - linethickness)) || (x > (vrlines - linethickness)) && (x < (vrlines + linethickness)))
                                    {
                                        // Blue-biased tint: blue from 351, green and red from 200.
                                        b = 351 - b;
                                        g = 200 - g;
                                        r = 200 - r;
                                        a = 255;
                                        if (dst[i, j].A < 255)
                                        {
                                            b = 000;
                                            g = 000;
                                            r = 000;
                                            a = 255;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Crop mode replaces whatever colour the steps above produced, including the
                    // darkening outside the frame.
                    if (Amount9 == true)
                    {
                        // Only the selection's top-left customw × customh block gets the
                        // straightened crop. The test uses <=, so the block is one pixel larger
                        // than the frame on each axis.
                        if (i - selection.Left <= customw && j - selection.Top <= customh)
                        {
                            // The half-sizes are passed as nW and nH; movedpix subtracts them from
                            // the rotated frame centre to reach the frame's top-left corner.
                            CurrentPixel = movedpix(src, i - selection.Left, j - selection.Top, selection, W, H, cxhalf, cyhalf, angle);
                            b = CurrentPixel.B;
                            g = CurrentPixel.G;
                            r = CurrentPixel.R;
                            a = CurrentPixel.A;
                        }
                        else if (i - selection.Left > customw || j - selection.Top > customh)
                        {
                            a = 000;
                        }
                    }
                    // Tints can reach 351 and darkening can drop below 0, so each channel is
                    // clamped to 0..255.
                    dst[i, j] = ColorBgra.FromBgra(Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r), Int32Util.ClampToByte(a));
                }
            }
        }
    }
}
