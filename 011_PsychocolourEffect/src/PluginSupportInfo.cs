using System;
using System.Reflection;
using PaintDotNet;

namespace PsychocolourEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Tessa Lindqvist";
            }
        }
        public string Copyright
        {
            get
            {
                // Index 0 needs the assembly to carry an AssemblyCopyrightAttribute. Without one,
                // the returned array is empty and this getter throws; the product attribute below
                // has the same requirement.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }
        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }
        public Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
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
