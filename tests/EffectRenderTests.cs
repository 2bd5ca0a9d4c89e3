/*
 * Runs twelve effect plug-ins through Images.Render, which hands Host.Apply a new effect made from
 * the plug-in type's assembly, a primary colour, white as the secondary and optional settings as
 * "Name=value" text. Each test then checks a few pixels of the result, often against the untouched
 * source image. The FurBlur test instead keeps one effect across three Host.Apply calls, and the
 * last test reads Host.Describe's output line by line for every plug-in.
 */
using System.IO;
using System.Linq;
using EffectHost;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;
using static EffectTests.Images;

namespace EffectTests
{
    /// <summary>
    /// One test for each effect: render a small image through EffectHost's applying step and check
    /// pixels of the result.
    /// </summary>
    public class EffectRenderTests
    {
        [Fact]
        public void Squirkle_DrawsARingOfThePrimaryColourAroundTheMiddle()
        {
            Surface source = Grey(100);
            // Grey(100) is 200x150, so its middle is (100, 75); (140, 75) lies 40 pixels right of
            // it on the ring and must take the blue primary, while the middle and the corner keep
            // the source grey.
            Surface result = Render<squirkleEffect.squirkleEffectPlugin>(source, Blue);

            Assert.Equal(Blue, result[140, 75]);
            Assert.Equal(source[100, 75], result[100, 75]);
            Assert.Equal(source[0, 0], result[0, 0]);
        }

        [Fact]
        public void Compotool_DimsOutsideTheFrameAndCropsToTheTopLeftWhenTicked()
        {
            Surface result = Render<CompotoolEffect.CompotoolEffectPlugin>(Grey(128), ColorBgra.Black);

            // Outside the frame the grey 128 must come out as 78, while (55, 57), inside the
            // default frame, must keep 128.
            Assert.Equal(ColorBgra.FromBgr(78, 78, 78), result[5, 5]);
            Assert.Equal(ColorBgra.FromBgr(128, 128, 128), result[55, 57]);

            // Blue holds x and green holds y, so each pixel of the crop shows where in the source
            // it came from; x stays below 200, so the cast to byte loses nothing.
            Surface gradient = Make(200, 150, (x, y) => ColorBgra.FromBgr((byte)x, (byte)y, 100));
            // With Amount9 ticked, cropped[0, 0] must hold the source pixel at the frame's corner,
            // blue 40 and green 38.
            Surface cropped = Render<CompotoolEffect.CompotoolEffectPlugin>(gradient, ColorBgra.Black, "Amount9=true");

            // The default frame is 121x75 around (100, 75), so its top left is (40, 38).
            Assert.Equal(gradient[40, 38], cropped[0, 0]);
        }

        [Fact]
        public void GradientsGalore_RunsFromPrimaryAtTheTopToSecondaryAtTheBottom()
        {
            Surface result = Render<GradientsgaloreEffect.GradientsgaloreEffectPlugin>(Make(200, 100, (x, y) => Red), ColorBgra.Black);

            // Render passes black as the primary and white as the secondary, so row 0 must be
            // black. Each row must be one colour across its 200 pixels, with red higher than in
            // the row above (row 0 has none, hence y == 0), so red climbs by at least 1 a row and
            // must pass 240 by row 99.
            Assert.Equal(ColorBgra.Black, result[0, 0]);
            for (int y = 0; y < 100; y++)
            {
                Assert.All(Enumerable.Range(0, 200), x => Assert.Equal(result[0, y], result[x, y]));
                Assert.True(y == 0 || result[0, y].R > result[0, y - 1].R, "row " + y + " is not lighter than the one above");
            }
            Assert.True(result[0, 99].R > 240);

            // Cosine graduation holds colour 1 beyond the circle instead of swinging back.
            Surface cosine = Render<GradientsgaloreEffect.GradientsgaloreEffectPlugin>(Filled(Red), ColorBgra.Black, "Amount8=1", "Amount9=2");

            // The middle of the 200x150 image must take the white secondary and the corner the
            // black primary.
            Assert.Equal(White, cosine[100, 75]);
            Assert.Equal(ColorBgra.Black, cosine[0, 0]);

            // An ellipse centred in the corner still grades out from there.
            Surface corner = Render<GradientsgaloreEffect.GradientsgaloreEffectPlugin>(Filled(Red), ColorBgra.Black, "Amount9=4", "Amount1=-1,-1");

            // With the centre at -1,-1, (2, 2) must be near white, red above 200, and the far
            // corner (199, 149) the black primary.
            Assert.True(corner[2, 2].R > 200);
            Assert.Equal(ColorBgra.Black, corner[199, 149]);
        }

        [Fact]
        public void Noisechoice_AtFullProbabilityPaintsEveryPixelThePrimaryColour()
        {
            ColorBgra primary = ColorBgra.FromBgr(10, 20, 30);
            // Blue 10, green 20 and red 30 all differ, so a pixel with its channels swapped would
            // fail the check.
            Surface result = Render<noisechoiceEffect.noisechoiceEffectPlugin>(Grey(200), primary, "Amount1=255", "Amount2=3", "Amount3=0");

            Assert.All(Pixels(result), pixel => Assert.Equal(primary, pixel));
        }

        [Fact]
        public void Recolourchoice_ReplacesTheDetectedColourOnly()
        {
            Surface source = Halves(ColorBgra.FromBgr(10, 10, 240), ColorBgra.FromBgr(10, 10, 200));
            // The left half's red of 240 lies 15 below the primary's 255 and the right half's 200
            // lies 55 below, so only the left must be replaced. Amount6 as 0000FF must give Blue,
            // so the text reads as red, green, blue.
            Surface result = Render<recolourchoiceEffect.recolourchoiceEffectPlugin>(source, Red, "Amount5=10", "Amount8=0", "Amount6=0000FF");

            Assert.Equal(Blue, result[50, 75]);
            Assert.Equal(source[150, 75], result[150, 75]);

            // Hue wraps round: a red at hue 358 matches one at hue 2, in H,S & V and in hue only.
            Surface reds = Halves(ColorBgra.FromBgr(8, 0, 255), White);
            // Under each of the two Amount1 settings, the left half, with blue 8 against the
            // primary's green 8, must turn blue.
            foreach (string mode in new[] { "Amount1=0", "Amount1=6" })
            {
                Surface recoloured = Render<recolourchoiceEffect.recolourchoiceEffectPlugin>(reds, ColorBgra.FromBgr(0, 8, 255), mode, "Amount5=10", "Amount8=0", "Amount6=0000FF");
                Assert.Equal(Blue, recoloured[50, 75]);
            }

            // Euclidean distance: blue lies as far from black as red does, yet is far from red.
            Surface euclidean = Render<recolourchoiceEffect.recolourchoiceEffectPlugin>(Halves(Red, Blue), Red, "Amount1=2", "Amount5=10", "Amount8=0", "Amount6=00FF00");

            Assert.Equal(ColorBgra.FromBgr(0, 255, 0), euclidean[50, 75]);
            Assert.Equal(Blue, euclidean[150, 75]);
        }

        [Fact]
        public void Contour_FillsTheContourBandWithTheContourColour()
        {
            Surface source = Halves(ColorBgra.FromBgr(150, 150, 150), ColorBgra.FromBgr(128, 128, 128));
            // (50, 75) lies in the lighter left half and must take red from Amount8 as FF0000,
            // while the right half keeps its grey 128.
            Surface result = Render<contourJune2011v2Effect.contourJune2011v2EffectPlugin>(source, ColorBgra.Black, "Amount1=0", "Amount9=3", "Amount8=FF0000");

            Assert.Equal(Red, result[50, 75]);
            Assert.Equal(source[150, 75], result[150, 75]);

            // Inverted blur in the gaps inverts a pixel beyond the light threshold once, with an
            // odd number of contours too.
            Surface inverted = Render<contourJune2011v2Effect.contourJune2011v2EffectPlugin>(Filled(White), ColorBgra.Black, "Amount1=0", "Amount2=3", "Amount7=9");

            Assert.Equal(ColorBgra.Black, inverted[50, 75]);
        }

        [Fact]
        public void Objectedge_ShadesTheObjectFromItsMiddleToItsRim()
        {
            // RedDisc has radius 50 around (100, 75), so (148, 75), 48 from the middle, still lies
            // inside the disc and (5, 5) outside it, where alpha must stay 0. Half of red's 0 and
            // white's 255 comes out as 127 in blue and green.
            Surface result = Render<ObjectedgeEffect.ObjectedgeEffectPlugin>(RedDisc(), ColorBgra.Black);

            // Middle: red mixed half and half with the white middle colour; rim: with black.
            Assert.Equal(ColorBgra.FromBgr(127, 127, 255), result[100, 75]);
            Assert.True(Sum(result[148, 75]) < Sum(result[100, 75]));
            Assert.Equal(0, result[5, 5].A);

            Surface swapped = Render<ObjectedgeEffect.ObjectedgeEffectPlugin>(RedDisc(), ColorBgra.Black, "Amount7=true");

            // Swapped, red 255 mixed half and half with black gives 127 in red alone, and the rim
            // must now be brighter than the middle.
            Assert.Equal(ColorBgra.FromBgr(0, 0, 127), swapped[100, 75]);
            Assert.True(Sum(swapped[148, 75]) > Sum(swapped[100, 75]));
        }

        [Fact]
        public void Squirklewarp_LeavesOrClearsWhatLiesOutsideTheShape()
        {
            Surface source = Grey(90);
            // Outside the shape, (5, 5) must keep its grey 90 by default and become transparent
            // with Amount12 ticked.
            Surface result = Render<squirklewarpEffect.squirklewarpEffectPlugin>(source, ColorBgra.Black);
            Surface cleared = Render<squirklewarpEffect.squirklewarpEffectPlugin>(source, ColorBgra.Black, "Amount12=true");

            Assert.Equal(source[5, 5], result[5, 5]);
            Assert.Equal(ColorBgra.Transparent, cleared[5, 5]);
        }

        [Fact]
        public void Object2colour_PaintsTheOpaqueObjectInTheWheelColour()
        {
            Surface source = RedDisc();
            Surface result = Render<Object2colourEffect.Object2colourEffectPlugin>(source, Blue);

            Assert.Equal(Blue, result[100, 75]);
            Assert.Equal(source[5, 5], result[5, 5]);
        }

        [Fact]
        public void Highlight_DrawsAWhiteGlintInTheMiddleUnlessFullyTransparent()
        {
            Surface result = Render<highlightv2Effect.highlightv2EffectPlugin>(Filled(ColorBgra.Black), ColorBgra.Black);
            Surface none = Render<highlightv2Effect.highlightv2EffectPlugin>(Filled(ColorBgra.Black), ColorBgra.Black, "Amount11=0");

            // On all-black input the middle must turn white and the corner stay black; with
            // Amount11 at 0 every pixel must stay black.
            Assert.Equal(White, result[100, 75]);
            Assert.Equal(ColorBgra.Black, result[0, 0]);
            Assert.All(Pixels(none), pixel => Assert.Equal(ColorBgra.Black, pixel));
        }

        [Fact]
        public void Psychocolour_MapsChannelsThroughItsWaves()
        {
            Surface shifted = Render<PsychocolourEffect.PsychocolourEffectPlugin>(Filled(White), ColorBgra.Black, "Amount1=0");
            Surface result = Render<PsychocolourEffect.PsychocolourEffectPlugin>(Filled(ColorBgra.Black), ColorBgra.Black);

            // With Amount1 at 0, white must map to grey 128; with the defaults, black must map to
            // white.
            Assert.Equal(ColorBgra.FromBgr(128, 128, 128), shifted[10, 10]);
            Assert.Equal(White, result[10, 10]);
        }

        [Fact]
        public void FurBlur_GrowsFurUpwardsFromTheObject()
        {
            Surface source = RedBottomHalf();
            Surface result = Render<FurBlurEffect.FurBlurEffectPlugin>(source, ColorBgra.Black);

            // Red starts at row 75, so row 70 lies five rows above it and must hold some pixel
            // with alpha and more red than green; row 5, 70 rows up, must stay fully transparent.
            Assert.Contains(Enumerable.Range(0, 200), x => result[x, 70].A > 0 && result[x, 70].R > result[x, 70].G);
            Assert.All(Enumerable.Range(0, 200), x => Assert.Equal(ColorBgra.Transparent, result[x, 5]));

            Surface empty = Render<FurBlurEffect.FurBlurEffectPlugin>(Filled(ColorBgra.Transparent), ColorBgra.Black);
            Assert.All(Pixels(empty), pixel => Assert.Equal(ColorBgra.Transparent, pixel));

            // Rendered again, as after a preview, the same effect grows the same fur; Reseed changes it.
            PropertyBasedEffect fur = Host.CreateEffect(typeof(FurBlurEffect.FurBlurEffectPlugin).Assembly);
            Surface first = Host.Apply(fur, source, ColorBgra.Black, White);

            Assert.Equal(Pixels(first), Pixels(Host.Apply(fur, source, ColorBgra.Black, White)));
            Assert.NotEqual(Pixels(first), Pixels(Host.Apply(fur, source, ColorBgra.Black, White, "ReSeed=1")));
        }

        [Fact]
        public void EveryPluginListsItsDialogAndSupportInfo()
        {
            foreach (System.Type type in new[]
            {
                typeof(squirkleEffect.squirkleEffectPlugin), typeof(CompotoolEffect.CompotoolEffectPlugin),
                typeof(GradientsgaloreEffect.GradientsgaloreEffectPlugin), typeof(noisechoiceEffect.noisechoiceEffectPlugin),
                typeof(recolourchoiceEffect.recolourchoiceEffectPlugin), typeof(contourJune2011v2Effect.contourJune2011v2EffectPlugin),
                typeof(ObjectedgeEffect.ObjectedgeEffectPlugin), typeof(squirklewarpEffect.squirklewarpEffectPlugin),
                typeof(Object2colourEffect.Object2colourEffectPlugin), typeof(highlightv2Effect.highlightv2EffectPlugin),
                typeof(PsychocolourEffect.PsychocolourEffectPlugin), typeof(FurBlurEffect.FurBlurEffectPlugin),
            })
            {
                PropertyBasedEffect effect = Host.CreateEffect(type.Assembly);
                StringWriter output = new StringWriter();
                Host.Describe(effect, output);
                // The text is split on '\n'; lines[1] must hold the support info, lines[2] the
                // window title and lines[3] the help text.
                string[] lines = output.ToString().Split('\n');

                // The expected name is the type name without EffectPlugin, so
                // contourJune2011v2EffectPlugin must give "Support info: contourJune2011v2 by ".
                Assert.StartsWith("Support info: " + type.Name.Replace("EffectPlugin", string.Empty) + " by ", lines[1]);
                // Fails only when the title is exactly the effect's name and the help text is
                // empty; a title or help of its own passes.
                Assert.False(lines[2] == "Window title: " + effect.Name && lines[3] == "Help text: ", type.Name + " shows no title or help of its own");
                // The last property's name, with two spaces on each side, must start some line, so
                // the listing must reach the end of the collection.
                string lastProperty = "  " + effect.CreatePropertyCollection().Last().Name + "  ";
                Assert.Contains(lines, line => line.StartsWith(lastProperty));
            }
        }
    }
}
