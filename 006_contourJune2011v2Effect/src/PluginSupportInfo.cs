using System;
using PaintDotNet;
using System.Reflection;

namespace contourJune2011v2Effect
{
    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sample Author";
            }
        }

        public string Copyright
        {
            get
            {
                // The assembly must declare an AssemblyCopyrightAttribute, since the first element
                // of the returned array is read without a check; the same holds for
                // AssemblyProductAttribute below.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyProductAttribute), false)[0]).Product;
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
