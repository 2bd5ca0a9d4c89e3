/*
 * Renders four effect plugins through the shared image helpers, each with option strings that
 * switch on one option, then checks pixel colours or alpha at chosen coordinates against the
 * source or a plain render.
 */
using System.Linq;
using PaintDotNet;
using Xunit;
using static EffectTests.Images;

namespace EffectTests
{
    /// <summary>
    /// The options that the effects' renders rest on, each on a path that the render tests don't
    /// take.
    /// </summary>
    public class OptionTests
    {
        [Fact]
        public void Squirkle_SolidMiddleFillsTheInsideAndTheLineWidthIsCappedAtTheSize()
        {
            Surface source = Grey(100);
            Surface solid = Render<squirkleEffect.squirkleEffectPlugin>(source, Blue, "Amount9=true");

            // Point (100, 75) is taken as the inside of the shape, and (0, 0) as a corner outside
            // it that must keep the source pixel.
            Assert.Equal(Blue, solid[100, 75]);
            Assert.Equal(source[0, 0], solid[0, 0]);

            // Size 40 caps a width of 200 at 40: the band runs 0..80, so the corner stays.
            Surface wide = Render<squirkleEffect.squirkleEffectPlugin>(source, Blue, "Amount8=200");

            Assert.Equal(Blue, wide[100, 75]);
            Assert.Equal(source[0, 0], wide[0, 0]);
        }

        [Fact]
        public void Recolourchoice_KeepUnalteredDetectedOnlyClearsTheRest()
        {
            // FromBgr takes blue, green, red, so the left half has red 240 and the right half red
            // 200.
            Surface source = Halves(ColorBgra.FromBgr(10, 10, 240), ColorBgra.FromBgr(10, 10, 200));
            Surface result = Render<recolourchoiceEffect.recolourchoiceEffectPlugin>(source, Red, "Amount5=10", "Amount8=0", "Amount6=0000FF", "Amount9=true");

            // x = 50 falls in the left half and x = 150 in the right, so one colour must survive
            // unchanged while the other loses all alpha.
            Assert.Equal(source[50, 75], result[50, 75]);
            Assert.Equal(0, result[150, 75].A);
        }

        [Fact]
        public void FurBlur_FurOnlyClearsTheObjectBeneathTheFur()
        {
            Surface source = RedBottomHalf();
            Surface kept = Render<FurBlurEffect.FurBlurEffectPlugin>(source, ColorBgra.Black);
            Surface furOnly = Render<FurBlurEffect.FurBlurEffectPlugin>(source, ColorBgra.Black, "JustF=true");

            // Skipping 200 * 75 = 15000 pixels leaves the last rows, if Pixels walks a 200-wide
            // surface row by row.
            Assert.All(Pixels(kept).Skip(200 * 75), pixel => Assert.True(pixel.A > 250));
            Assert.Contains(Pixels(furOnly).Skip(200 * 75), pixel => pixel.A == 0);
            Assert.Contains(Pixels(furOnly).Take(200 * 75), pixel => pixel.A > 0);
        }

        [Fact]
        public void Noisechoice_NoiseOnObjectOnlyKeepsTransparentPixelsClear()
        {
            Surface clear = Filled(ColorBgra.Transparent);
            Surface onObject = Render<noisechoiceEffect.noisechoiceEffectPlugin>(clear, Blue, "Amount1=255");
            Surface everywhere = Render<noisechoiceEffect.noisechoiceEffectPlugin>(clear, Blue, "Amount1=255", "Amount4=false");

            // The fully transparent source stays transparent under the default options, but with
            // Amount4=false every pixel ends fully opaque.
            Assert.All(Pixels(onObject), pixel => Assert.Equal(0, pixel.A));
            Assert.All(Pixels(everywhere), pixel => Assert.Equal(255, pixel.A));
        }
    }
}
