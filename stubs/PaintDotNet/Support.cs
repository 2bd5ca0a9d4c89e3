// Stand-in of the host's plug-in API: the small helper types that the effects call.
using System;
using System.Drawing;

namespace PaintDotNet
{
    public static class Int32Util
    {
        public static byte ClampToByte(int value)
        {
            return (byte)(value < 0 ? 0 : (value > 255 ? 255 : value));
        }
    }

    public sealed class Pair<T, U>
    {
        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }

        public T First { get; private set; }

        public U Second { get; private set; }
    }

    public static class Pair
    {
        public static Pair<T, U> Create<T, U>(T first, U second)
        {
            return new Pair<T, U>(first, second);
        }
    }

    /// <summary>
    /// An image handed to the dialog, such as the picture under a position control.
    /// </summary>
    public sealed class ImageResource
    {
        private readonly Image image;

        private ImageResource(Image image)
        {
            this.image = image;
        }

        public static ImageResource FromImage(Image image)
        {
            return new ImageResource(image);
        }
    }

    /// <summary>
    /// The selection, as the area it covers.
    /// </summary>
    public sealed class PdnRegion
    {
        private readonly Rectangle bounds;

        internal PdnRegion(Rectangle bounds)
        {
            this.bounds = bounds;
        }

        public Rectangle GetBoundsInt()
        {
            return bounds;
        }
    }

    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
        Uri WebsiteUri { get; }
    }

    /// <summary>
    /// Names the type that gives a plug-in's support info.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type pluginSupportInfoType)
        {
            PluginSupportInfoType = pluginSupportInfoType;
        }

        public Type PluginSupportInfoType { get; private set; }

        public string DisplayName { get; set; }
    }
}
