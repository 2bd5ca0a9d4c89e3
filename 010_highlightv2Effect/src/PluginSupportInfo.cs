using System;
using System.Reflection;
using PaintDotNet;

namespace highlightv2Effect
{
    public class PluginSupportInfo 
        : IPluginSupportInfo
    {
        public string Author 
        {
            get
            {
                return "Sam Painter";
            }
        }

        public string Copyright 
        {
            get 
            {
                // Reads the first AssemblyCopyrightAttribute declared on the assembly; when there
                // is none, the [0] index throws IndexOutOfRangeException.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly
                    .GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; 
            }
        }

        public string DisplayName 
        {
            get 
            {
                // The display name is the Product of the first AssemblyProductAttribute, so that
                // attribute must be declared too.
                return ((AssemblyProductAttribute)this.GetType().Assembly
                    .GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version 
        {
            get 
            {
                // Reports the assembly version, so it changes with the build rather than being
                // kept here.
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
