// Stand-in for the image editor that hosts the plug-ins, doing its part only: it loads a plug-in
// DLL, creates its effect, prints the effect's dialog as text, and renders a PNG through it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace EffectHost
{
    public static class Host
    {
        private const int BandHeight = 32;

        private static readonly ColorBgra White = ColorBgra.FromBgr(255, 255, 255);

        public static int Main(string[] args)
        {
            if (args.Length != 1 && args.Length < 3)
            {
                Console.Error.WriteLine("usage: EffectHost.exe PLUGIN.dll [IN.png OUT.png [Name=value ...] [primary=#AARRGGBB] [secondary=#AARRGGBB]]");
                return 2;
            }
            try
            {
                PropertyBasedEffect effect = CreateEffect(Assembly.LoadFrom(args[0]));
                if (args.Length == 1)
                {
                    Describe(effect, Console.Out);
                    return 0;
                }
                ColorBgra primary = ColorBgra.Black;
                ColorBgra secondary = White;
                List<string> settings = new List<string>();
                foreach (string arg in args.Skip(3))
                {
                    if (arg.StartsWith("primary=", StringComparison.Ordinal))
                    {
                        primary = ParseColor(arg);
                    }
                    else if (arg.StartsWith("secondary=", StringComparison.Ordinal))
                    {
                        secondary = ParseColor(arg);
                    }
                    else
                    {
                        settings.Add(arg);
                    }
                }
                Surface result = Apply(effect, Load(args[1]), primary, secondary, settings.ToArray());
                using (Bitmap bitmap = result.CreateAliasedBitmap())
                {
                    bitmap.Save(args[2], ImageFormat.Png);
                }
                return 0;
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is KeyNotFoundException || e is InvalidOperationException || e is IOException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Creates the plug-in's effect: the public class in it that derives from
        /// PropertyBasedEffect.
        /// </summary>
        public static PropertyBasedEffect CreateEffect(Assembly plugin)
        {
            Type type = plugin.GetExportedTypes().FirstOrDefault(t => !t.IsAbstract && typeof(PropertyBasedEffect).IsAssignableFrom(t));
            if (type == null)
            {
                throw new ArgumentException(plugin.GetName().Name + " holds no effect");
            }
            return (PropertyBasedEffect)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Renders source through the effect as the host does: sets the environment, creates the
        /// properties and the dialog, applies each "Name=value" setting, then renders a copy of
        /// source in bands of rows and disposes the effect.
        /// </summary>
        public static Surface Apply(PropertyBasedEffect effect, Surface source, ColorBgra primary, ColorBgra secondary, params string[] settings)
        {
            // The colours come from the command line and the selection is the whole image, whereas
            // Paint.NET passes the user's current primary and secondary colours and selection.
            effect.EnvironmentParameters = new EffectEnvironmentParameters(primary, secondary, source);
            PropertyCollection properties = effect.CreatePropertyCollection();
            // No dialog is shown: the ControlInfo only serves to look up each property's control
            // while parsing values, whereas Paint.NET shows it so the user sets them.
            ControlInfo dialog = effect.CreateConfigUI(properties);
            foreach (string setting in settings)
            {
                int equals = setting.IndexOf('=');
                if (equals < 0)
                {
                    throw new FormatException("a setting is Name=value, not " + setting);
                }
                string name = setting.Substring(0, equals);
                Property property = properties[name];
                property.Value = Parse(property, dialog.FindControlForPropertyName(name), setting.Substring(equals + 1));
            }

            Surface destination = new Surface(source.Width, source.Height);
            destination.CopySurface(source, Point.Empty, source.Bounds);
            effect.SetRenderInfo(new PropertyBasedEffectConfigToken(properties), new RenderArgs(destination), new RenderArgs(source));
            Rectangle[] bands = Enumerable.Range(0, (source.Height + BandHeight - 1) / BandHeight)
                .Select(i => Rectangle.FromLTRB(0, i * BandHeight, source.Width, Math.Min((i + 1) * BandHeight, source.Height)))
                .ToArray();
            // Bands reach Render one at a time, in order, on this thread; Paint.NET's own host
            // renders an effect's rectangles on several threads at once, so a run here does not
            // exercise concurrent rendering.
            for (int i = 0; i < bands.Length; i++)
            {
                effect.Render(bands, i, 1);
            }
            effect.Dispose();
            return destination;
        }

        /// <summary>
        /// Prints what the host's menu and dialog show of the effect, opened on a blank image.
        /// </summary>
        public static void Describe(PropertyBasedEffect effect, TextWriter output)
        {
            effect.EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Black, White, new Surface(1, 1));
            output.WriteLine("Effect: " + effect.Name + "    (submenu " + effect.SubMenuName + ")");
            PluginSupportInfoAttribute support = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(effect.GetType(), typeof(PluginSupportInfoAttribute));
            if (support != null)
            {
                IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(support.PluginSupportInfoType);
                output.WriteLine("Support info: " + info.DisplayName + " by " + info.Author + ", " + info.Copyright + ", version " + info.Version + ", " + info.WebsiteUri);
            }
            PropertyCollection window = effect.CreateWindowProperties();
            output.WriteLine("Window title: " + window[ControlInfoPropertyNames.WindowTitle].Value);
            output.WriteLine("Help text: " + window[ControlInfoPropertyNames.WindowHelpContent].Value);

            PropertyCollection properties = effect.CreatePropertyCollection();
            ControlInfo dialog = effect.CreateConfigUI(properties);
            foreach (Property property in properties)
            {
                PropertyControlInfo control = dialog.FindControlForPropertyName(property.Name);
                object label;
                control.ControlValues.TryGetValue(ControlInfoPropertyNames.DisplayName, out label);
                object description;
                if (control.ControlValues.TryGetValue(ControlInfoPropertyNames.Description, out description))
                {
                    label = label + " [" + description + "]";
                }
                output.Write("  " + property.Name + "  \"" + label + "\"  default " + Format(property.DefaultValue, control));
                StaticListChoiceProperty choice = property as StaticListChoiceProperty;
                if (choice == null)
                {
                    output.WriteLine(property.Range == null ? string.Empty : "  range " + property.Range + (control.ControlType == PropertyControlType.ColorWheel ? " (colour, hex RRGGBB)" : string.Empty));
                    continue;
                }
                output.WriteLine();
                for (int i = 0; i < choice.ValueChoices.Length; i++)
                {
                    output.WriteLine("      " + i + " " + choice.ValueChoices[i] + "  \"" + control.GetValueDisplayName(choice.ValueChoices[i]) + "\"");
                }
            }
        }

        private static object Parse(Property property, PropertyControlInfo control, string text)
        {
            try
            {
                if (property is DoubleProperty)
                {
                    return double.Parse(text, CultureInfo.InvariantCulture);
                }
                if (property is Int32Property)
                {
                    return control.ControlType == PropertyControlType.ColorWheel
                        ? int.Parse(text.TrimStart('#'), NumberStyles.HexNumber)
                        : int.Parse(text, CultureInfo.InvariantCulture);
                }
                if (property is BooleanProperty)
                {
                    return bool.Parse(text);
                }
                if (property is DoubleVectorProperty)
                {
                    string[] xy = text.Split(',');
                    if (xy.Length != 2)
                    {
                        throw new FormatException();
                    }
                    return Pair.Create(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                throw new FormatException(property.Name + ": cannot read \"" + text + "\" as its value");
            }
            // A choice by its number or its enum name; anything else is refused by the property.
            object[] choices = ((StaticListChoiceProperty)property).ValueChoices;
            int index;
            if (int.TryParse(text, out index) && index >= 0 && index < choices.Length)
            {
                return choices[index];
            }
            return choices.FirstOrDefault(c => c.ToString() == text) ?? text;
        }

        private static string Format(object value, PropertyControlInfo control)
        {
            if (control.ControlType == PropertyControlType.ColorWheel)
            {
                return ((int)value).ToString("X6");
            }
            Pair<double, double> point = value as Pair<double, double>;
            return point != null
                ? Convert.ToString(point.First, CultureInfo.InvariantCulture) + "," + Convert.ToString(point.Second, CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static ColorBgra ParseColor(string setting)
        {
            string hex = setting.Substring(setting.IndexOf('=') + 1).TrimStart('#');
            uint argb;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
            {
                throw new FormatException(setting + ": a colour is #AARRGGBB");
            }
            return ColorBgra.FromBgra((byte)argb, (byte)(argb >> 8), (byte)(argb >> 16), (byte)(argb >> 24));
        }

        private static Surface Load(string path)
        {
            Bitmap bitmap;
            try
            {
                bitmap = new Bitmap(path);
            }
            catch (Exception)
            {
                throw new IOException("cannot read the image " + path);
            }
            using (bitmap)
            {
                Surface surface = new Surface(bitmap.Width, bitmap.Height);
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        surface[x, y] = ColorBgra.FromColor(bitmap.GetPixel(x, y));
                    }
                }
                return surface;
            }
        }
    }
}
