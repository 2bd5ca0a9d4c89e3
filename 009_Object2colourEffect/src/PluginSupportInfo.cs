#region Using directives

using PaintDotNet;
using System;
using System.Reflection;

#endregion

namespace Object2colourEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return ("Example Author");
            }
        }

        public string Copyright
        {
            get
            {
                PluginSupportInfo pluginSupportInfo = this;
                Type type = pluginSupportInfo.GetType();
                AssemblyCopyrightAttribute attribute = (AssemblyCopyrightAttribute)type.Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0];
                return attribute.Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                PluginSupportInfo pluginSupportInfo = this;
                Type type = pluginSupportInfo.GetType();
                // Same lookup for the product attribute, which throws in the same way when it is
                // absent.
                AssemblyProductAttribute attribute = (AssemblyProductAttribute)type.Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
                return attribute.Product;
            }
        }

        public Version Version
        {
            get
            {
                PluginSupportInfo pluginSupportInfo = this;
                // Comes from the assembly name, so it follows the assembly version set at build.
                return pluginSupportInfo.GetType().Assembly.GetName().Version;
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
}
