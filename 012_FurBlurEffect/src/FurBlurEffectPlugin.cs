/*
 * Draws fur or grass strands over the selected area of an image as a configurable Paint.NET blur
 * effect. OnCreatePropertyCollection and OnCreateConfigUI define and label the settings.
 * OnSetRenderInfo copies the chosen values into fields and runs Render once over the selection's
 * bounding box, writing into a private full-size surface. OnRender then only copies the requested
 * tiles of that surface to the destination, so OnSetRenderInfo must run before OnRender. Render
 * picks random start pixels, keeps those opaque enough, and from each one walks a strand pixel by
 * pixel, turning it by the chosen curl shape and blending a drifting colour into the surface.
 */
using System;
using System.Collections.Generic;

using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Drawing;

namespace FurBlurEffect
{

    // this is a fur and grass type effect

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "FurBlur")]
	
    public class FurBlurEffectPlugin : PropertyBasedEffect
    {

        /// <summary>
        /// Passed to the base constructor as the effect's name.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Furblur";
            }
        }

        /// <summary>
        /// Passed to the base constructor as the menu icon and loaded from the assembly's
        /// resources.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return FurBlur.Properties.Resources.FurBlurIcon;
            }
        }

        #region local variables

        /// <summary>
        /// OnSetRenderInfo reassigns every settings field below from the token before it calls
        /// Render, so these starting values never reach Render.
        /// </summary>
        private int maxLength = 20;

        /// <summary>
        /// Start points per 100 pixels of the selection box: Render tries repCount * width * height
        /// / 100 strands.
        /// </summary>
        private double repCount = 10;

        /// <summary>
        /// In degrees, from -180 to 180. Render turns it into thousandths of a radian after adding
        /// 360.
        /// </summary>
        private double mainAngle = 45;

        /// <summary>
        /// Alpha from 0 to 255 that a start pixel must reach. The low-quality drawing path also
        /// uses it to decide which destination pixels count as empty.
        /// </summary>
        private int startOnObject = 250;

        /// <summary>
        /// Holds the whole rendered image. It is created once at the destination's size, written by
        /// Render, read by OnRender and disposed in OnDispose.
        /// </summary>
        private Surface destSurface;

        /// <summary>
        /// ThreadStatic gives each thread its own field. Render replaces it with a freshly seeded
        /// instance on every call.
        /// </summary>
        [ThreadStatic]
        private static Random RandomNumber = null;

        /// <summary>
        /// Fixed for the life of this instance, so repeated renders with the same settings repeat
        /// the same pattern, while a new instance gives a different one.
        /// </summary>
        private int instanceSeed;

        // random static variables

        private bool startColour;

        /// <summary>
        /// Fraction from 0 to 1 of the main length that a strand's length may differ by, in either
        /// direction.
        /// </summary>
        private double lengthVariation;

        /// <summary>
        /// Fraction from 0 to 1 of the offset angle, in thousandths of a radian, that a strand's
        /// heading may differ by. Because the angle is offset by 360 degrees first, the spread in
        /// radians stays the same for every main angle.
        /// </summary>
        private double angleVariation;

        /// <summary>
        /// Chooses whether strands also run opposite the main angle and which way they curl.
        /// </summary>
        private CurD curdir;

        /// <summary>
        /// Picks which per-step turning formula the switch in Render uses.
        /// </summary>
        private CurT curtype;

        /// <summary>
        /// From 0 to 1; Render divides it by 5 to get the base turn factor.
        /// </summary>
        private double curvature;

        /// <summary>
        /// Fraction by which each strand's turn factor may differ from the base.
        /// </summary>
        private double curvVari;

        /// <summary>
        /// From 0 to 1. It sets both how often a step's heading is jittered and, divided by 50, how
        /// far.
        /// </summary>
        private double frizz;

        /// <summary>
        /// From 0 to 1. At 0 the strand colour fades out along its length; at 1 it fully replaces
        /// what lies beneath at every step.
        /// </summary>
        private double blurAmount;

        /// <summary>
        /// From 0 to 1. This is how far the strand colour drifts toward the primary colour as the
        /// strand grows.
        /// </summary>
        private double colmix;

        /// <summary>
        /// True splats each step over a 2x2 block with bilinear weights; false writes a single
        /// pixel.
        /// </summary>
        private bool quality = true;

        /// <summary>
        /// True clears the surface to transparent before drawing, so only the strands remain.
        /// </summary>
        private bool justF;

        /// <summary>
        /// Taken from the Reseed button's count. It is shifted into bits 16 to 23 of the random
        /// seed.
        /// </summary>
        private byte randomSeed;

        #endregion
        
       

        #region menu properties 

      
        /// <summary>
        /// Registers the effect under the Blurs submenu as configurable, so the host shows the
        /// settings dialog.
        /// </summary>
        public FurBlurEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Blurs, EffectFlags.Configurable )
        {
            // Casting the long tick count to int keeps only its low 32 bits, which is enough to
            // vary the seed between instances.
            this.instanceSeed = (int)(DateTime.Now.Ticks);
        }

        #endregion

        #region Props
       

        /// <summary>
        /// Keys that link each property in the collection to its control in OnCreateConfigUI and
        /// its read in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            StartC,
            Reps,
            MaxL,
            LenV,
            Mang,
            AngV,
            CurD,
            CurA,
            CurV,
            CurT,
            FriV,
            Sooo,
            BTrat,
            ColM,
            Qual,
            JustF,
            ReSeed
        }

        /// <summary>
        /// Values 0 to 2 draw only along the main angle and 3 to 5 also draw along its opposite.
        /// Render tests the Two* values to set twoAng. The Both and Clock values decide the sign of
        /// the curl, and Anticlockwise leaves it positive.
        /// </summary>
        public enum CurD
        {
            OneABothCur = 0,
            OneAClockCur = 1,
            OneAAntiClockCur = 2,
            TwoABothCur = 3,
            TwoAClockCur = 4,
            TwoAAntiClockCur = 5,
        }

        /// <summary>
        /// Each value selects a branch of the switch in Render's step loop, which sets how much the
        /// heading turns at each step or which fixed heading it takes.
        /// </summary>
        public enum CurT
        {
            Circle = 0,
            Spirin = 1,
            Sprout = 2,     
            Scurve = 3,
            Flour = 4,
            Wiggle = 5,
            DoubleS = 6,
            Loops = 7,
            Lollipops = 8,
            Rhombus = 9,
            SmallZigZag = 10,
            BigZigZag = 11,
            Exp9 = 12,
            OldSp = 13
        }

        /// <summary>
        /// Declares every setting with its default and range; the two enums become drop-down lists.
        /// The ranges bound the arithmetic in Render, for example Sooo stays within the 0 to 255
        /// alpha scale and ReSeed fits in a byte.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property> {
                new BooleanProperty(FurBlurEffectPlugin.PropertyNames.StartC, false),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.Reps, 10.0, 0.1, 100.0),
                new Int32Property(FurBlurEffectPlugin.PropertyNames.MaxL, 30, 1, 500),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.LenV, 0.10, 0.0, 1.0),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.Mang, 90.0, -180.0, 180.0),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.AngV, 0.10, 0.0, 1.0),
                StaticListChoiceProperty.CreateForEnum<CurD>(FurBlurEffectPlugin.PropertyNames.CurD, CurD.OneABothCur, false),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.CurA, 0.10, 0.0, 1.0),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.CurV , 0.10, 0.0, 1.0),
                StaticListChoiceProperty.CreateForEnum<CurT>(FurBlurEffectPlugin.PropertyNames.CurT, CurT.Circle, false),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.FriV, 0.10, 0.0, 1.0),
                new Int32Property(FurBlurEffectPlugin.PropertyNames.Sooo, 250, 0, 255),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.BTrat, 0.0, 0.0, 1.0),
                new DoubleProperty(FurBlurEffectPlugin.PropertyNames.ColM, 0.0, 0.0, 1.0),
                new BooleanProperty(FurBlurEffectPlugin.PropertyNames.Qual, true),
                new BooleanProperty(FurBlurEffectPlugin.PropertyNames.JustF, false),
                new Int32Property(FurBlurEffectPlugin.PropertyNames.ReSeed, 0, 0, 255)
            };

            // Ties the read-only state of the StartC checkbox to the JustF checkbox. Render also
            // forces startColour to false when justF is set, whatever the checkbox holds.
            List<PropertyCollectionRule> rules = new List<PropertyCollectionRule> {
         new  ReadOnlyBoundToBooleanRule("StartC", "JustF", false)
            };

            return new PropertyCollection(props, rules);

           
        }

        /// <summary>
        /// Builds the default dialog, then sets captions, descriptions and slider steps, and gives
        /// the CurD and CurT list entries readable names through their PropertyControlInfo.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {

            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.StartC, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.StartC, ControlInfoPropertyNames.Description, "0 = Src(original): tick = Dst(fur on fur)");
            configUI.SetPropertyControlValue(PropertyNames.Reps, ControlInfoPropertyNames.DisplayName, "Repetitions:      big reps & big length = slow!");
            configUI.SetPropertyControlValue(PropertyNames.MaxL, ControlInfoPropertyNames.DisplayName, "Main length");
            configUI.SetPropertyControlValue(PropertyNames.LenV, ControlInfoPropertyNames.DisplayName, "Length variations");
            configUI.SetPropertyControlValue(PropertyNames.LenV, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.LenV, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.LenV, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Mang, ControlInfoPropertyNames.DisplayName, "Main angle");
            configUI.SetPropertyControlType(PropertyNames.Mang, PropertyControlType.AngleChooser);
            configUI.SetPropertyControlValue(PropertyNames.AngV, ControlInfoPropertyNames.DisplayName, "Angle variation");
            configUI.SetPropertyControlValue(PropertyNames.AngV, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.AngV, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.AngV, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.CurD, ControlInfoPropertyNames.DisplayName, string.Empty);
            PropertyControlInfo a = configUI.FindControlForPropertyName(PropertyNames.CurD);
            a.SetValueDisplayName(CurD.OneABothCur, "Main Angle only,    Curl both ways");
            a.SetValueDisplayName(CurD.OneAClockCur, "Main Angle only,    Curl clockwise");
            a.SetValueDisplayName(CurD.OneAAntiClockCur, "Main Angle only,    Curl anticlockwise");
            a.SetValueDisplayName(CurD.TwoABothCur, "Angle & opposite,    Curl both ways");
            a.SetValueDisplayName(CurD.TwoAClockCur, "Angle & opposite,    Curl clockwise");
            a.SetValueDisplayName(CurD.TwoAAntiClockCur, "Angle & opposite,    Curl anticlockwise");
            configUI.SetPropertyControlValue(PropertyNames.CurA, ControlInfoPropertyNames.DisplayName, "Curl curvature");
            configUI.SetPropertyControlValue(PropertyNames.CurA, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.CurA, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.CurA, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.CurV, ControlInfoPropertyNames.DisplayName, "Curl variation");
            configUI.SetPropertyControlValue(PropertyNames.CurV, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.CurV, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.CurV, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.CurT, ControlInfoPropertyNames.DisplayName, string.Empty);
            PropertyControlInfo b = configUI.FindControlForPropertyName(PropertyNames.CurT);
            b.SetValueDisplayName(CurT.Circle, "Circular");
            b.SetValueDisplayName(CurT.Spirin, "Spiral in");
            b.SetValueDisplayName(CurT.Sprout, "Spiral out");
            b.SetValueDisplayName(CurT.Scurve, "S shape");
            b.SetValueDisplayName(CurT.Flour, "Flourish");
            b.SetValueDisplayName(CurT.Wiggle, "Wiggle");
            b.SetValueDisplayName(CurT.DoubleS, "Double S shape");
            b.SetValueDisplayName(CurT.Loops, "Loops and curves");
            b.SetValueDisplayName(CurT.Lollipops, "Lollipops");
            b.SetValueDisplayName(CurT.Rhombus, "Rhombus - no frizz");
            b.SetValueDisplayName(CurT.SmallZigZag, "Zigzag small");
            b.SetValueDisplayName(CurT.BigZigZag, "Zigzag big");
            b.SetValueDisplayName(CurT.Exp9, "String theory");
            b.SetValueDisplayName(CurT.OldSp, "Old spiral - dotty");
            configUI.SetPropertyControlValue(PropertyNames.FriV, ControlInfoPropertyNames.DisplayName, "Frizz curvature");
            configUI.SetPropertyControlValue(PropertyNames.FriV, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.FriV, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.FriV, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Sooo, ControlInfoPropertyNames.DisplayName, "Start object transparency");
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.DisplayName, "Blur......................................................................Trail");
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.ColM, ControlInfoPropertyNames.DisplayName, "Src Color............................................... Primary Color");
            configUI.SetPropertyControlValue(PropertyNames.ColM, ControlInfoPropertyNames.UpDownIncrement, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.ColM, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.ColM, ControlInfoPropertyNames.SliderLargeChange, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Qual, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Qual, ControlInfoPropertyNames.Description, "0 = 1pix: tick = 4 pix anti-aliased");
            configUI.SetPropertyControlValue(PropertyNames.JustF, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.JustF, ControlInfoPropertyNames.Description, "Only keep fur (src Start colour only)");
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.DisplayName, string.Empty);
            // An increment button raises the ReSeed value on each press. That changes randomSeed,
            // and so the seed, without touching any other setting.
            configUI.SetPropertyControlType(PropertyNames.ReSeed, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.ButtonText, "Reseed");
            return configUI;
        }

        /// <summary>
        /// Sets the dialog's window title and turns the watermark on, then hands the collection to
        /// the base class.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {

            //set a custom title for your effect's dialog
            props[ControlInfoPropertyNames.WindowTitle].Value = "Fur Blur                          Sept 2013   Jane Doe/Sam Roe";
            base.OnCustomizeConfigUIWindowProperties(props);

            props[ControlInfoPropertyNames.Watermark].Value = true;
            base.OnCustomizeConfigUIWindowProperties(props);
        }
        
       
       
        #endregion

        #region Rendering

     
        /// <summary>
        /// Runs whenever the settings change. It reads every value from the token and then renders
        /// the whole selection box here, in one pass and on one thread, so OnRender only has to
        /// copy the result.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {

            this.startColour = newToken.GetProperty<BooleanProperty>(FurBlurEffectPlugin.PropertyNames.StartC).Value;
            this.repCount = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.Reps).Value;
            this.maxLength = newToken.GetProperty<Int32Property>(FurBlurEffectPlugin.PropertyNames.MaxL).Value;
            this.lengthVariation = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.LenV).Value;
            this.mainAngle = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.Mang).Value;
            this.angleVariation = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.AngV).Value;
            // The list property returns the enum value as an object, which casts straight back to
            // CurD; the same holds for CurT below.
            this.curdir = (CurD)newToken.GetProperty<StaticListChoiceProperty>(FurBlurEffectPlugin.PropertyNames.CurD).Value;
            this.curvature = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.CurA).Value;
            this.curvVari = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.CurV).Value;
            this.curtype = (CurT)newToken.GetProperty<StaticListChoiceProperty>(FurBlurEffectPlugin.PropertyNames.CurT).Value;
            this.frizz = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.FriV).Value;
            this.startOnObject = newToken.GetProperty<Int32Property>(FurBlurEffectPlugin.PropertyNames.Sooo).Value;
            this.blurAmount = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.BTrat).Value;
            this.colmix = newToken.GetProperty<DoubleProperty>(FurBlurEffectPlugin.PropertyNames.ColM).Value;
            this.quality = newToken.GetProperty<BooleanProperty>(FurBlurEffectPlugin.PropertyNames.Qual).Value;
            this.justF = newToken.GetProperty<BooleanProperty>(FurBlurEffectPlugin.PropertyNames.JustF).Value;
            // ReSeed is limited to 0 to 255, so the cast to byte loses nothing.
            this.randomSeed = (byte)newToken.GetProperty<Int32Property>(FurBlurEffectPlugin.PropertyNames.ReSeed).Value;

            // The surface is allocated only on the first call and reused afterwards. Render first
            // copies the source over the selection box, so fur from an earlier render does not
            // build up there.
            if (this.destSurface == null)
            {
                this.destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);
            }

            // Takes the bounding rectangle of the selection, so an irregular selection is rendered
            // over its whole box.
            Rectangle selection = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();

            // Render must finish before base.OnSetRenderInfo returns and tiles are requested,
            // because OnRender reads destSurface.
            Render(this.destSurface, srcArgs.Surface, selection);

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Frees the cached surface only on an explicit dispose and sets it to null, so a later
        /// OnSetRenderInfo would allocate a new one.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {

            if (disposing)
            {

                if (this.destSurface != null)
                {
                    this.destSurface.Dispose();

                    this.destSurface = null;
                }

            }
            base.OnDispose(disposing);           
        }

        /// <summary>
        /// Called per batch of tiles, possibly from several threads. It only reads destSurface,
        /// which was filled in OnSetRenderInfo.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }
                      

                  
            // Copies just the rectangles rois[startIndex] to rois[startIndex + length - 1] from
            // the pre-rendered surface.
            DstArgs.Surface.CopySurface(this.destSurface, rois, startIndex, length);
            
        }

        

       
        /// <summary>
        /// Fills dest over rect with the source plus fur. It tries repTi random start points, keeps
        /// those whose alpha reaches the threshold, gives each strand a length, heading, curl and
        /// start colour, then walks it step by step. At each step it turns the heading, moves, and
        /// blends the strand colour into one pixel or a 2x2 block, while the colour drifts toward
        /// the primary colour.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", 
            Justification= "These magic numbers are hard to package, could be re-worked but it was working at the time of checkin....")]
        private void Render(Surface dest, Surface src, Rectangle rect)
        {
            // Copies the source into dest at the same position, limited to rect. Strands drawn
            // with startColour set read this copy and any fur already drawn on it.
            dest.CopySurface(src, rect.Location, rect);
            
            // chuck some fur on the base

            ColorBgra clearColor;
            // this can just clear to transparent if only fur is needed
            if (this.justF == true)
            {
                
                // Transparent is used here so that only strands carry colour or alpha once drawing
                // starts.
                clearColor = ColorBgra.Transparent;
                
                // Clears the whole surface, which undoes the copy above. Strand colours are still
                // read from src.
                dest.Clear(clearColor);
                // dest is now transparent, so taking start colours from it would give empty
                // strands; src is used instead.
                this.startColour = false;

            }



            // Step index within the current strand. It is shared by the step loop and reset by
            // each loop header.
            int vRep = 0;

            int heightr = rect.Bottom - rect.Top;

            int widthr = rect.Right - rect.Left;
            
            // For example, repCount 10 over a 200 by 100 box gives 10 * 20000 / 100 = 2000 start
            // points. Only those that pass the alpha test draw a strand.
            int repTi = (int)(repCount * widthr * heightr / 100.0);
            
            int mLength = maxLength;
            

            double lVar = lengthVariation;


            // 17.45329252 is 1000 * pi / 180, so this converts degrees to thousandths of a radian.
            // Adding 360 first keeps the value positive over the whole -180 to 180 range. For
            // example, 90 degrees gives 450 * 17.45329252, about 7853.98, which is 7.85 radians,
            // the same direction as 90 degrees.
            double vDegAngle = (mainAngle + 360.0) * 17.45329252;


            bool twoAng = false;

            // Any of the three Two* choices makes about half of the strands start in the opposite
            // direction.
            if (curdir == CurD.TwoAAntiClockCur || curdir == CurD.TwoABothCur || curdir == CurD.TwoAClockCur)
            {
                twoAng = true;
            }



            double aVar = angleVariation;

            // For example, curvature 0.1 gives 0.02. Each strand then replaces this with its own
            // varied value.
            double curvA = curvature / 5.0;
            
            // For example, frizz 0.1 gives 0.002, the fraction by which a frizzed heading may move
            // either way.
            double vFriz = frizz / 50.0;

            int sob = startOnObject;

            

            // blurA scales the step index in the blend weight blR. A blur amount of 0 makes the
            // strand fade fully by its end, and 1 keeps it at full strength.
            double blurA = 1.0 - this.blurAmount;

            double colM = this.colmix;

            // colM and colS always sum to 1, so the strand colour is split between the primary
            // colour and its own current value.
            double colS = 1.0 - colM;

            bool qual = this.quality;



            // Random is per thread because of ThreadStatic, since one instance must not be shared
            // across threads. It is seeded afresh on every render from the instance time, the
            // Reseed count and the rect origin, so the same settings give the same fur.
            RandomNumber = new Random(this.instanceSeed ^ (this.randomSeed << 16) ^ (rect.X << 8) ^ rect.Y);
            

            
            // get some colours to start with

            ColorBgra pcColor = this.EnvironmentParameters.PrimaryColor;

            // Working pixels for reading and writing the 2x2 block around each step. D is the
            // pixel to the right, W the one below and DW the one diagonally below right.
            ColorBgra destPixel;
            ColorBgra destPixelD;
            ColorBgra destPixelDW;
            ColorBgra destPixelW;
            ColorBgra colorD;
            ColorBgra colorW;
            ColorBgra colorDW;
            ColorBgra colorS;

            // base source colour
            int cloB = 0;
            int cloG = 0;
            int cloR = 0;
            // The strand's current colour. It is reset at each strand start and changed on every
            // drawn step.
            int cloA = 255;

           

            // For example, 7853.98 with aVar 0.1 gives aVaJu = 8639 and aVaSm = 7068. Headings are
            // then drawn between about 7.07 and 8.64 radians, roughly 45 degrees either side of
            // the main angle.
            int aVaJu = (int)(vDegAngle * (1.0 + aVar));
            
            
            int aVaSm = (int)(vDegAngle * (1.0 - aVar));

            
            // aVarR is the running heading. It starts in thousandths of a radian and is divided by
            // 1000 once per strand.
            double aVarR = aVaJu;

            
            // For example, main length 30 with variation 0.1 gives a range of 27 to 33.
            int mLengthJU = mLength + (int)(mLength * lVar);

            int mLengthLO = mLength - (int)(mLength * lVar);

            // Keeps the last chosen length when the range is empty. With zero variation both
            // bounds equal mLength, so every strand uses mLength.
            int mLengthUS = mLengthJU;
            


            // For example, curvA 0.02 with variation 0.1 gives 18 and 22. Strand turn factors are
            // then drawn from 0.018 to 0.021. Variation is at most 1, so curvAMin never exceeds
            // curvAMax.
            int curvAMin = (int)(curvA * (1.0 - curvVari) * 1000.0);

            int curvAMax = (int)(curvA * (1.0 + curvVari) * 1000.0);

            

            // One pass per start point. Each pass that passes the alpha test draws a whole strand
            // before the next random point is chosen.
            for (int n = 0; n < repTi; ++n)
            {
                // Random.Next excludes its upper bound, so startX lies in [Left, Right-2] and
                // startY in [Top, Bottom-2]. That keeps the +1 neighbours read below inside rect.
                int startX = RandomNumber.Next(rect.Left, rect.Right - 1);
                int startY = RandomNumber.Next(rect.Top, rect.Bottom - 1);

                // The unchecked read relies on the start point being inside rect, which lies
                // within the surface.
                colorS = src.GetPointUnchecked(startX, startY);
			    int alpha = colorS.A;
			    
                
                // In quality mode the test uses the mean alpha of the 2x2 block, so a point on an
                // opaque edge may fail where the single pixel would pass.
                if (qual == true)
                {
                    colorD = src.GetPointUnchecked(startX + 1, startY);
                    colorW = src.GetPointUnchecked(startX, startY + 1);
                    colorDW = src.GetPointUnchecked(startX + 1, startY + 1);
                    alpha = (colorS.A + colorD.A + colorW.A + colorDW.A) / 4;
                   
                }

                // Strands start only where alpha is at least sob - 1. The default 250 needs alpha
                // 249 or more, and 0 lets every point through, including fully transparent ones.
                if (alpha >= sob - 1)
                {

                    if (mLengthLO < mLengthJU)
                    {
                        // The upper bound is exclusive: a range of 27 to 33 yields lengths 27 to
                        // 32.
                        mLengthUS = RandomNumber.Next(mLengthLO, mLengthJU);
                    }

                    // Because the angle was offset to be positive, aVaSm is below aVaJu whenever
                    // aVar is above 0.
                    if (aVaSm < aVaJu)
                    {
                        aVarR = RandomNumber.Next(aVaSm, aVaJu);
                    }

                    // With zero variation the range is empty, so the heading is reset to the exact
                    // main angle. Either way, every strand starts from a fresh heading.
                    if (aVar == 0.0)
                    {
                        aVarR = aVaJu;
                    }

                    // Converts the heading from thousandths of a radian to radians for Math.Cos
                    // and Math.Sin.
                    aVarR /= 1000.0;

                    
                    // Next(0, 2) returns 0 or 1, so about half of the strands are turned around
                    // when twoAng is set.
                    int pn = RandomNumber.Next(0, 2);

                    if (twoAng == true && pn >= 1)
                    {
                        // Adding pi reverses the direction. The stored heading is reused for the
                        // fixed turn points computed below.
                        aVarR += Math.PI;
                    }

                    
           
                    
                    // Draws this strand's turn factor in thousandths, for example 18 to 21 giving
                    // 0.018 to 0.021.
                    if (curvAMin < curvAMax)
                    {
                        curvA = RandomNumber.Next(curvAMin, curvAMax) / 1000.0;
                    }

                    // With zero curl variation, or zero curvature, the turn factor is fixed at
                    // curvAMin / 1000.
                    if (curvAMin == curvAMax)
                    {
                        curvA = curvAMin / 1000.0;
                    }




                    // pq is 0 or 1, so curvA - curvA * pq * 2 keeps curvA or negates it. Each
                    // strand then curls one way or the other at random.
                    if (curdir == CurD.OneABothCur || curdir == CurD.TwoABothCur)
                    {
                        int pq = RandomNumber.Next(0, 2);

                        curvA = curvA - (curvA * pq *2);
                    }

                    // The y step is negated later, so a positive turn looks anticlockwise on
                    // screen; negating the factor makes the strand curl clockwise.
                    if (curdir == CurD.OneAClockCur || curdir == CurD.TwoAClockCur)
                    {
                        curvA = -curvA;
                    }


                    // use source as base

                    
                    if (startColour == false)
                    {
                        // Uses the source pixel at the start point as the strand colour.
                        cloB = colorS.B;
                        cloG = colorS.G;
                        cloR = colorS.R;
                        cloA = colorS.A;
                    }

                    // or use last value of fur

                  else if (startColour == true)
                    {
                        // Reads the start colour from dest instead. That can include the copied
                        // source and strands already drawn in this render, so later strands pick
                        // up earlier fur.
                        colorS = dest.GetPointUnchecked(startX, startY);
                        cloB = colorS.B;
                        cloG = colorS.G;
                        cloR = colorS.R;
                        cloA = colorS.A;
                    }


                    // In quality mode the start colour becomes the mean of the 2x2 block, taken
                    // from src or dest to match the choice above.
                    if (qual == true)
                    {
                        colorD = src.GetPointUnchecked(startX + 1, startY);
                        colorW = src.GetPointUnchecked(startX, startY + 1);
                        colorDW = src.GetPointUnchecked(startX + 1, startY + 1);
                        alpha = (colorS.A + colorD.A + colorW.A + colorDW.A) / 4;

                        if (startColour == false)
                        {
                            cloB = (colorS.B + colorD.B + colorW.B + colorDW.B) / 4;
                            cloG = (colorS.G + colorD.G + colorW.G + colorDW.G) / 4;
                            cloR = (colorS.R + colorD.R + colorW.R + colorDW.R) / 4;
                            cloA = (colorS.A + colorD.A + colorW.A + colorDW.A) / 4;
                        }

                        else if (startColour == true)
                        {
                            // Rereads all four pixels from dest, so the averaged colour and alpha
                            // include fur drawn earlier in this render.
                            colorS = dest.GetPointUnchecked(startX, startY);
                            colorD = dest.GetPointUnchecked(startX + 1, startY);
                            colorW = dest.GetPointUnchecked(startX, startY + 1);
                            colorDW = dest.GetPointUnchecked(startX + 1, startY + 1);
                            cloB = (colorS.B + colorD.B + colorW.B + colorDW.B) / 4;
                            cloG = (colorS.G + colorD.G + colorW.G + colorDW.G) / 4;
                            cloR = (colorS.R + colorD.R + colorW.R + colorDW.R) / 4;
                            cloA = (colorS.A + colorD.A + colorW.A + colorDW.A) / 4;
                        }




                    }





                    // Floating-point position of the strand's head. It advances only after a step
                    // lands inside rect.
                    double beginX = startX;
                    double beginY = startY;

                    // variations for the fur angle
                    double vAngleJu, vAngleJuM, vAngleSm, vAngleSmM;

                    // Fixed headings, one turn factor either side of the strand's start heading.
                    // Rhombus and the zigzags switch between them.
                    vAngleJu = aVarR + (aVarR * curvA);

                    vAngleSm = aVarR - (aVarR * curvA);

                    vAngleJuM = aVarR - (aVarR * curvA);
                    vAngleSmM = aVarR + (aVarR * curvA);
                    // The same offsets taken from the reversed heading, used for the back half of
                    // the Rhombus shape.
                    double vPiTi3 = aVarR + Math.PI - (aVarR * curvA);
                    double vPiTi4 = aVarR + Math.PI + (aVarR * curvA);

                    // Draws mLengthUS - 1 steps. vRep / mLengthUS is the fraction of the strand
                    // done, which drives fading, colour drift and the curl shapes.
                    for (vRep = 1; vRep < mLengthUS; ++vRep)
                    {

                        // Zero frizz skips the block entirely.
                        if (frizz != 0)
                        {
                            // For example, frizz 0.1 and length 30 give vW = 27. Frizz 1 gives vW
                            // = 0, and Next(0, 0) returns 0.
                            int vW = (int)((1.0 - frizz) * mLengthUS);

                            int vWRan = RandomNumber.Next(0, vW);

                            // vWRan is random in [0, vW), so the chance of a jitter rises with
                            // vRep. With frizz 1 it happens on every step.
                            if (vWRan < vRep)
                            {

                                double vAngleFri = aVarR;

                                // Range of plus or minus vFriz around the heading, in thousandths.
                                // For example, 7.854 radians with vFriz 0.002 gives 7838 to 7869,
                                // a jitter of about 0.016 radians.
                                int veFriMin = (int)((aVarR - (aVarR * vFriz)) * 1000.0);

                                int veFriMax = (int)((aVarR + (aVarR *vFriz)) * 1000.0);

                                if (veFriMin < veFriMax)
                                {
                                    vAngleFri = RandomNumber.Next(veFriMin, veFriMax) / 1000.0;
                                }

                                // The jittered heading carries over to later steps, so jitters add
                                // up along the strand.
                                aVarR = vAngleFri;

                                // For zigzags, the heading is overwritten each step with vAngleSm
                                // or vAngleJu, so those two are jittered too. Rhombus also
                                // overwrites the heading, so frizz has no visible effect on it.
                                if (curtype == CurT.BigZigZag || curtype == CurT.SmallZigZag)
                                {
                                    // frizz the lower angle

                                    int vAngleSmFriMin = (int)((vAngleSm - (vAngleSm * vFriz)) * 1000.0);

                                    int vAngleSmFriMax = (int)((vAngleSm + (vAngleSm * vFriz)) * 1000.0);

                                    if (vAngleSmFriMin < vAngleSmFriMax)
                                    {
                                        vAngleSm = RandomNumber.Next(vAngleSmFriMin, vAngleSmFriMax) / 1000.0;
                                    }

                                    // frizz the upper angle

                                    int vAngleJuFriMin = (int)((vAngleJu - (vAngleJu * vFriz)) * 1000.0);

                                    int vAngleJuFriMax = (int)((vAngleJu + (vAngleJu * vFriz)) * 1000.0);

                                    if (vAngleJuFriMin < vAngleJuFriMax)
                                    {
                                        vAngleJu = RandomNumber.Next(vAngleJuFriMin, vAngleJuFriMax) / 1000.0;
                                    }

                                }


                            }
                        }

                        // For example, with length 30 and vRep 15, blur amount 0 gives blR 0.5,
                        // blur 0.5 gives 0.75 and blur 1 gives 1.0. blT is the share kept from the
                        // pixel underneath.
                        double blR = (mLengthUS - vRep * blurA) / mLengthUS;

                        double blT = 1.0 - blR;

                        // fuR falls from nearly 1 to above 0 along the strand, and fuT is the
                        // share of the strand done.
                        double fuR = (mLengthUS - vRep) / (double)mLengthUS; 

                        double fuT = 1.0 - fuR;

                        double ct = 1.0;

                        // Scales the per-step turn by 1 / length, so the total turn over a strand
                        // barely depends on its length.
                        double ctUn = 62.5 / mLengthUS;

                        // Defaults for every shape except OldSp. Each step moves one pixel from
                        // the current head.
                        double segmentLength = 1.0;

                        double stepLength = 1.0;


                        // Sets ct, the turn added to the heading this step. Rhombus and the
                        // zigzags also set the heading itself.
                        switch (curtype)
                        {
                            // A constant turn. For example, curvA 0.02 and length 30 give about
                            // 0.042 radians per step, about 1.2 radians over the 29 steps.
                            case CurT.Circle:

                                ct = curvA * ctUn;
                                break;


                            // The turn shrinks linearly with fuR, so the strand bends hardest near
                            // its start.
                            case CurT.Spirin:
                                
                                ct = curvA * fuR * ctUn * 5.0;
                                break;


                            // The turn grows linearly with fuT, so the strand bends hardest near
                            // its tip.
                            case CurT.Sprout:

                                ct = curvA * fuT * ctUn * 5.0;
                                break;

                            // Turns one way for the first half of the strand and the other way for
                            // the second.
                            case CurT.Scurve:
                                if (fuT < 0.5) ct = curvA * ctUn * 1.0;
                                if (fuT >= 0.5) ct = -(curvA * ctUn);
                                break;

                            // Follows the tangent over one full period as fuT runs from 0 to 1.
                            // The turn is small near the start, middle and end, and sharp where
                            // the tangent grows large near the quarter and three-quarter points.
                            case CurT.Flour:
                                ct = curvA * ctUn * Math.Tan(fuT * Math.PI * 2.0 - Math.PI) * 2.0;
                                break;

                            // cos(fuR * 15 * pi) runs through 7.5 periods over the strand, giving
                            // a rapid side-to-side wiggle.
                            case CurT.Wiggle:
                                ct = curvA * ctUn * Math.Cos(fuR * Math.PI * 15.0) * 10.0;
                                break;

                            // Flips the turn direction at each quarter of the strand, at twice the
                            // Circle rate.
                            case CurT.DoubleS:
                                if (fuT < 0.25) ct = curvA * ctUn * 2.0;
                                if (fuT >= 0.25 && fuT < 0.5) ct = -(curvA * ctUn * 2.0);
                                if (fuT >= 0.5 && fuT < 0.75) ct = curvA * ctUn * 2.0;
                                if (fuT >= 0.75) ct = -(curvA * ctUn * 2.0);
                                break;

                            // sin(fuR * 15) has a large amplitude, so it turns hard enough to form
                            // loops as fuR falls.
                            case CurT.Loops:
                                ct = (curvA * ctUn * Math.Sin(fuR * 15.0) * 20.0);
                                break;

                            // The first 30 percent is a straight stem. After that the strand turns
                            // by 3 * curvA per step, not scaled by length, which makes a tight
                            // head.
                            case CurT.Lollipops:
                                
                                ct = 0.0;
                                if (fuT > 0.3)
                                {
                                    ct = curvA * 3.0;
                                }
                                break;


                            // No turn is added. The heading jumps between four fixed values by
                            // quarter of the strand, two near the start heading and two near its
                            // reverse, which traces a closed four-sided path.
                            case CurT.Rhombus:

                                ct = 0.0;

                                if (fuT < 0.25)
                                {

                                    aVarR = vAngleJuM;
                                }

                                if (fuT >= 0.25 && fuT < 0.5)
                                {

                                    aVarR = vAngleSmM;
                                }

                                if (fuT >= 0.5 && fuT < 0.75)
                                {

                                    aVarR = vPiTi3;
                                }

                                if (fuT > 0.75)
                                {
                                    aVarR = vPiTi4;
                                }
                                break;

                            // The heading alternates between the two fixed headings every tenth of
                            // the strand, with a Circle-style turn added on top.
                            case CurT.SmallZigZag:

                                ct = curvA * ctUn;


                                   if (fuT < 0.1)
                                   {

                                        aVarR = vAngleJu;

                                    }

                                   if (fuT >= 0.1 && fuT < 0.2)
                                   {

                                       aVarR = vAngleSm;

                                   }

                                   if (fuT >= 0.2 && fuT < 0.3)
                                   {

                                       aVarR = vAngleJu;

                                   }

                                   if (fuT >= 0.3 && fuT < 0.4)
                                   {

                                       aVarR = vAngleSm;

                                   }

                                   if (fuT >= 0.4 && fuT < 0.5)
                                   {

                                       aVarR = vAngleJu;

                                   }

                                   if (fuT >= 0.5 && fuT < 0.6)
                                   {

                                       aVarR = vAngleSm;

                                   }

                                   if (fuT >= 0.6 && fuT < 0.7)
                                   {

                                       aVarR = vAngleJu;

                                   }

                                   if (fuT >= 0.7 && fuT < 0.8)
                                   {

                                       aVarR = vAngleSm;

                                   }

                                   if (fuT >= 0.8 && fuT < 0.9)
                                   {

                                       aVarR = vAngleJu;

                                   }

                                   if (fuT >= 0.9)
                                   {

                                       aVarR = vAngleSm;

                                   }


                                break;

                               

                            // The same as the small zigzag, but it switches every quarter of the
                            // strand.
                            case CurT.BigZigZag:

                                ct = curvA * ctUn;


                                   if (fuT < 0.25)
                                   {

                                       aVarR = vAngleJu;

                                   }

                                   if (fuT >= 0.25 && fuT < 0.5)
                                   {

                                       aVarR = vAngleSm;

                                   }

                                   if (fuT >= 0.5 && fuT < 0.75)
                                   {

                                       aVarR = vAngleJu;

                                   }

                                   if (fuT >= 0.75)
                                   {

                                       aVarR = vAngleSm;

                                   }


                                break;

                            // Splits the strand into repeating segments of length / 11, using a
                            // floating-point remainder. For example, length 33 gives segments of
                            // 3, and the thresholds are 1.94 and 2.54. Remainders 0 and 1 turn by
                            // 7 * |curvA|, and remainder 2 matches neither test, so ct keeps its
                            // default of 1.0.
                            case CurT.Exp9:

                                segmentLength = mLengthUS / 11.0;

                                if (vRep % segmentLength < mLengthUS / 17.0)
                                {
                                    ct = (Math.Abs(curvA)) * 7.0;
                                }

                                if (vRep % segmentLength >= mLengthUS / 13.0)
                                {
                                    ct = -(Math.Abs(curvA)) * 5.0;
                                }

                                break;

                            
                            // Resets the origin to the start point and steps vRep pixels along the
                            // current heading. Each point is then placed on a spiral around the
                            // start, leaving gaps that give a dotted look.
                            case CurT.OldSp:

                                ct = curvA * ctUn * 3.0;

                                beginX = startX;
                                beginY = startY;
                                stepLength = vRep;
                                
                                
                                break;
                                
                        }

                        // Adds the turn after any frizz and after any fixed heading chosen above.
                        aVarR += ct;


                        double cosDeg, sinDeg;

                        cosDeg = Math.Cos(aVarR);
                        // Negated because image y grows downward, which makes a positive heading
                        // point up on screen.
                        sinDeg = -(Math.Sin(aVarR));

                        double vX, vY, vR;

                        vR = stepLength;

                        // Moves stepLength pixels from the current head: one pixel, or vRep pixels
                        // for OldSp.
                        vX = beginX + (cosDeg *vR);
                        vY = beginY + (sinDeg *vR);
                        
                        int viX, viX1;
                        int viY, viY1;
                        // Truncation gives the integer pixel. Its +1 neighbours form the 2x2 block
                        // that the quality path writes.
                        viX = (int)vX;
                        viX1 = viX + 1;

                        viY = (int)vY;
                        viY1 = viY + 1;
                        
                        

                        // Draws only if the whole 2x2 block lies strictly inside rect; otherwise
                        // the step is skipped and the head does not move. Note that the left and
                        // top edge rows of rect are never written.
                        if (viX > rect.Left && viX1 < rect.Right && viY > rect.Top && viY1 < rect.Bottom)
                        {
                            // Moves the colour toward the primary colour by fuT at each drawn
                            // step. For example, red 200 with primary red 0, mix 1 and fuT 0.5
                            // becomes 100. With mix 0 the weights fuR + fuT make it stay put.
                            cloB = (int)(cloB * fuR + ((pcColor.B * colM) + (cloB * colS)) * fuT);
                            cloG = (int)(cloG * fuR + ((pcColor.G * colM) + (cloG * colS)) * fuT);
                            cloR = (int)(cloR * fuR + ((pcColor.R * colM) + (cloR * colS)) * fuT);
                            
                            cloA = (int)(cloA * fuR + ((pcColor.A * colM) + (cloA * colS)) * fuT);
                            
                            

                            // Splats the step over four pixels with bilinear weights from the
                            // fractional position, each blended with the strand colour by blR.
                            if (qual == true)
                            {


                                // For each pixel in the block, the existing colour is first mixed
                                // with the strand colour by that pixel's own alpha. A transparent
                                // pixel takes the strand colour instead of its stored RGB.
                                destPixel = dest.GetPointUnchecked(viX, viY);

                                int bx = destPixel.B;
                                int gr = destPixel.G;
                                int re = destPixel.R;
                                int al = destPixel.A;


                                double alR = al / 255.0;

                                double alS = 1.0 - alR;

                                // For example, al 0 gives the strand colour, al 255 keeps the
                                // existing colour, and al 128 gives about an even mix.
                                bx = (int)(bx * alR + cloB * alS);
                                gr = (int)(gr * alR + cloG * alS);
                                re = (int)(re * alR + cloR * alS);





                                destPixelD = dest.GetPointUnchecked(viX1, viY);

                                int bxD = destPixelD.B;
                                int grD = destPixelD.G;
                                int reD = destPixelD.R;
                                int alD = destPixelD.A;


                                double alRD = alD / 255.0;

                                double alSD = 1.0 - alRD;

                                bxD = (int)(bxD * alRD + cloB * alSD);
                                grD = (int)(grD * alRD + cloG * alSD);
                                reD = (int)(reD * alRD + cloR * alSD);

                                


                                destPixelW = dest.GetPointUnchecked(viX, viY1);

                                int bxW = destPixelW.B;
                                int grW = destPixelW.G;
                                int reW = destPixelW.R;
                                int alW = destPixelW.A;

                                double alRW = alW / 255.0;

                                double alSW = 1.0 - alRW;

                                bxW = (int)(bxW * alRW + cloB * alSW);
                                grW = (int)(grW * alRW + cloG * alSW);
                                reW = (int)(reW * alRW + cloR * alSW);
                                

                                
                               

                                destPixelDW = dest.GetPointUnchecked(viX1, viY1);

                                int bxDW = destPixelDW.B;
                                int grDW = destPixelDW.G;
                                int reDW = destPixelDW.R;
                                int alDW = destPixelDW.A;

                                double alRDW = alDW / 255.0;

                                double alSDW = 1.0 - alRDW;

                                bxDW = (int)(bxDW * alRDW + cloB * alSDW);
                                grDW = (int)(grDW * alRDW + cloG * alSDW);
                                reDW = (int)(reDW * alRDW + cloR * alSDW);
                                

                                // Fractional offsets within the pixel. They set how much of the
                                // step lands on each pixel of the 2x2 block.
                                double vXF = vX - viX;

                                double vXFR = 1.0 - vXF;

                                double vYF = vY - viY;

                                double vYFR = 1.0 - vYF;

                                // For example, with vXF 0.25 and vYF 0.5, the top-left pixel's
                                // strand share is blR * 0.75 * 0.5, which is 0.375 * blR, and the
                                // rest stays as before.
                                double rowB = (cloB * blR + (bx * blT)) * vXFR + (bx * vXF);
                                double spreadB = rowB * vYFR + bx * vYF;

                                double rowG = (cloG * blR + (gr * blT)) * vXFR + (gr * vXF);
                                double spreadG = rowG * vYFR + gr * vYF;

                                double rowR = (cloR * blR + (re * blT)) * vXFR + (re * vXF);
                                double spreadR = rowR * vYFR + re * vYF;

                                // Alpha blends the same way, but against the raw existing alpha
                                // rather than an alpha-mixed value.
                                double rowA = (cloA * blR + (al * blT)) * vXFR + (al * vXF);
                                double spreadA = rowA * vYFR + al * vYF;


                                int outB = (int)spreadB;
                                int outG = (int)spreadG;
                                int outR = (int)spreadR;
                                int outA = (int)spreadA;



                                // Clamping keeps each channel within 0 to 255 before the pixel is
                                // stored.
                                destPixel = ColorBgra.FromBgra(Int32Util.ClampToByte(outB), Int32Util.ClampToByte(outG), Int32Util.ClampToByte(outR), Int32Util.ClampToByte(outA));

                                dest[viX, viY] = destPixel;



                                // The right-hand pixel uses vXF horizontally, so it gets more of
                                // the strand as the point moves right.
                                double rowBD = (cloB * blR + (bxD * blT)) * vXF + (bxD * vXFR);
                                double spreadBD = rowBD * vYFR + bxD * vYF;

                                double rowGD = (cloG * blR + (grD * blT)) * vXF + (grD * vXFR);
                                double spreadGD = rowGD * vYFR + grD * vYF;

                                double rowRD = (cloR * blR + (reD * blT)) * vXF + (reD * vXFR);
                                double spreadRD = rowRD * vYFR + reD * vYF;

                                double rowAD = (cloA * blR + (alD * blT)) * vXF + (alD * vXFR);
                                double spreadAD = rowAD * vYFR + alD * vYF;


                                int outBD = (int)spreadBD;
                                int outGD = (int)spreadGD;
                                int outRD = (int)spreadRD;
                                int outAD = (int)spreadAD;



                                destPixelD = ColorBgra.FromBgra(Int32Util.ClampToByte(outBD), Int32Util.ClampToByte(outGD), Int32Util.ClampToByte(outRD), Int32Util.ClampToByte(outAD));

                                dest[viX1, viY] = destPixelD;


                                // The pixel below uses vYF vertically, so it gets more of the
                                // strand as the point moves down.
                                double rowBW = (cloB * blR + (bxW * blT)) * vXFR + (bxW * vXF);
                                double spreadBW = rowBW * vYF + bxW * vYFR;

                                double rowGW = (cloG * blR + (grW * blT)) * vXFR + (grW * vXF);
                                double spreadGW = rowGW * vYF + grW * vYFR;

                                double rowRW = (cloR * blR + (reW * blT)) * vXFR + (reW * vXF);
                                double spreadRW = rowRW * vYF + reW * vYFR;

                                double rowAW = (cloA * blR + (alW * blT)) * vXFR + (alW * vXF);
                                double spreadAW = rowAW * vYF + alW * vYFR;


                                int outBW = (int)spreadBW;
                                int outGW = (int)spreadGW;
                                int outRW = (int)spreadRW;
                                int outAW = (int)spreadAW;



                                destPixelW = ColorBgra.FromBgra(Int32Util.ClampToByte(outBW), Int32Util.ClampToByte(outGW), Int32Util.ClampToByte(outRW), Int32Util.ClampToByte(outAW));

                               dest[viX, viY1] = destPixelW;


                               // The diagonal pixel uses vXF and vYF together; the four weights
                               // add up to 1 across the block.
                               double rowBDW = (cloB * blR + (bxDW * blT)) * vXF + (bxDW * vXFR);
                               double spreadBDW = rowBDW * vYF + bxDW * vYFR;

                               double rowGDW = (cloG * blR + (grDW * blT)) * vXF + (grDW * vXFR);
                               double spreadGDW = rowGDW * vYF + grDW * vYFR;

                               double rowRDW = (cloR * blR + (reDW * blT)) * vXF + (reDW * vXFR);
                               double spreadRDW = rowRDW * vYF + reDW * vYFR;

                               double rowADW = (cloA * blR + (alDW * blT)) * vXF + (alDW * vXFR);
                               double spreadADW = rowADW * vYF + alDW * vYFR;


                               int outBDW = (int)spreadBDW;
                               int outGDW = (int)spreadGDW;
                               int outRDW = (int)spreadRDW;
                               int outADW = (int)spreadADW;



                              destPixelDW = ColorBgra.FromBgra(Int32Util.ClampToByte(outBDW), Int32Util.ClampToByte(outGDW), Int32Util.ClampToByte(outRDW), Int32Util.ClampToByte(outADW));

                               dest[viX1, viY1] = destPixelDW;
                            }


                            // Writes one pixel, blending the strand colour over it by blR with no
                            // spreading to neighbours.
                            if (qual == false)
                            {

                                destPixel = dest.GetPointUnchecked(viX, viY);

                                int bx = destPixel.B;
                                int gr = destPixel.G;
                                int re = destPixel.R;
                                int al = destPixel.A;

                                // Treats pixels with alpha below the start threshold as empty, so
                                // their stored RGB is replaced by the strand colour before
                                // blending. Their alpha still blends as usual.
                                if (destPixel.A < sob)
                                {

                                    bx = cloB;
                                    gr = cloG;
                                    re = cloR;
                                }


                                int outB = (int)(cloB * blR + (bx * blT));
                                int outG = (int)(cloG * blR + (gr * blT));
                                int outR = (int)(cloR * blR + (re * blT));
                                int outA = (int)(cloA * blR + (al * blT));


                                destPixel = ColorBgra.FromBgra(Int32Util.ClampToByte(outB), Int32Util.ClampToByte(outG), Int32Util.ClampToByte(outR), Int32Util.ClampToByte(outA));

                                dest[viX, viY] = destPixel;
                            }






                            // Moves the head to the point just drawn. OldSp resets it to the start
                            // point on its next step anyway.
                            beginX = vX;
                            beginY = vY;

                        }// rect check for dest

                    } // VRep goes to length
                    
                }// variable for alpha check over
                
            } // repetition done

                

        }// render ends

        #endregion

    }// main class ends

}
