// Stand-in of the host's plug-in API: the effect base class that the plug-ins derive from, and what
// the host hands to it.
using System;
using System.Drawing;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    [Flags]
    public enum EffectFlags
    {
        /// <summary>
        /// Only Configurable is declared; Paint.NET's EffectFlags also has None, among other
        /// values.
        /// </summary>
        Configurable = 1,
    }

    /// <summary>
    /// Six submenus are named here; Paint.NET's own SubmenuNames has more, such as Stylize.
    /// </summary>
    public static class SubmenuNames
    {
        public const string Render = "Render";
        public const string Photo = "Photo";
        public const string Noise = "Noise";
        public const string Artistic = "Artistic";
        public const string Distort = "Distort";
        public const string Blurs = "Blurs";
    }

    /// <summary>
    /// The image and colours of the host at the time the effect runs.
    /// </summary>
    public sealed class EffectEnvironmentParameters
    {
        public EffectEnvironmentParameters(ColorBgra primaryColor, ColorBgra secondaryColor, Surface sourceSurface)
        {
            PrimaryColor = primaryColor;
            SecondaryColor = secondaryColor;
            SourceSurface = sourceSurface;
        }

        public ColorBgra PrimaryColor { get; private set; }

        public ColorBgra SecondaryColor { get; private set; }

        public Surface SourceSurface { get; private set; }

        /// <summary>
        /// The selection within bounds; there is no selection apart from the whole image.
        /// </summary>
        public PdnRegion GetSelection(Rectangle bounds)
        {
            // Paint.NET returns the region the user has selected instead, the whole image only
            // when nothing is selected.
            return new PdnRegion(bounds);
        }
    }

    public sealed class RenderArgs
    {
        public RenderArgs(Surface surface)
        {
            Surface = surface;
        }

        public Surface Surface { get; private set; }
    }

    public sealed class PropertyBasedEffectConfigToken
    {
        private readonly PropertyCollection properties;

        public PropertyBasedEffectConfigToken(PropertyCollection properties)
        {
            this.properties = properties;
        }

        public Property GetProperty(object propertyName)
        {
            return properties[propertyName];
        }

        public T GetProperty<T>(object propertyName)
            where T : Property
        {
            return (T)properties[propertyName];
        }

        public void SetPropertyValue(object propertyName, object value)
        {
            properties[propertyName].Value = value;
        }
    }

    public abstract class PropertyBasedEffect : IDisposable
    {
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags)
        {
            // The image and flags arguments are dropped, while Paint.NET's effect keeps the image
            // as its menu icon and keeps the flags for the host to read.
            Name = name;
            SubMenuName = subMenuName;
            EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Black, ColorBgra.FromBgr(255, 255, 255), null);
        }

        public string Name { get; private set; }

        public string SubMenuName { get; private set; }

        /// <summary>
        /// Set by the host right after it creates the effect.
        /// </summary>
        public EffectEnvironmentParameters EnvironmentParameters { get; set; }

        protected RenderArgs SrcArgs { get; private set; }

        protected RenderArgs DstArgs { get; private set; }

        public PropertyCollection CreatePropertyCollection()
        {
            return OnCreatePropertyCollection();
        }

        /// <summary>
        /// Builds the dialog's controls for the properties.
        /// </summary>
        public ControlInfo CreateConfigUI(PropertyCollection properties)
        {
            return OnCreateConfigUI(properties);
        }

        /// <summary>
        /// The dialog window's own properties: its title, its help text and whether it shows a
        /// watermark.
        /// </summary>
        public PropertyCollection CreateWindowProperties()
        {
            PropertyCollection window = new PropertyCollection(new Property[]
            {
                new TextProperty(ControlInfoPropertyNames.WindowTitle, Name),
                new TextProperty(ControlInfoPropertyNames.WindowHelpContent, string.Empty),
                new BooleanProperty(ControlInfoPropertyNames.Watermark, false),
            });
            OnCustomizeConfigUIWindowProperties(window);
            return window;
        }

        public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        public void Render(Rectangle[] rois, int startIndex, int length)
        {
            OnRender(rois, startIndex, length);
        }

        public void Dispose()
        {
            OnDispose(true);
            GC.SuppressFinalize(this);
        }

        protected static ControlInfo CreateDefaultConfigUI(PropertyCollection properties)
        {
            return new ControlInfo(properties);
        }

        protected abstract PropertyCollection OnCreatePropertyCollection();

        protected virtual ControlInfo OnCreateConfigUI(PropertyCollection properties)
        {
            return CreateDefaultConfigUI(properties);
        }

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection properties)
        {
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            SrcArgs = srcArgs;
        }

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);

        protected virtual void OnDispose(bool disposing)
        {
        }

        private sealed class TextProperty : Property<string>
        {
            public TextProperty(object name, string defaultValue)
                : base(name, defaultValue, false)
            {
            }
        }
    }
}
