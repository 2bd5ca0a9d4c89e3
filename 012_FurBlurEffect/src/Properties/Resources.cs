/*
 * Each read of the icon loads a new Bitmap from the embedded FurBlurIcon.png, found under this
 * type's namespace; the caller owns and disposes it.
 */
using System.Drawing;

namespace FurBlur.Properties
{
    /// <summary>
    /// The effect's embedded images.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap FurBlurIcon
        {
            get
            {
                return new Bitmap(typeof(Resources), "FurBlurIcon.png");
            }
        }
    }
}
