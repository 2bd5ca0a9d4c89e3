/*
 * A Paint.NET effect that colours objects on a transparent layer with one colour near their edges
 * and another towards their middles. Render first Gaussian-blurs the source into the destination,
 * then compares each pixel's source alpha with its blurred alpha: the difference is large near a
 * transparent boundary and near zero deep inside an object. That difference picks a weight between
 * a mix of the edge colour and a mix of the middle colour. OnSetRenderInfo copies the dialog
 * values into fields that Render reads, so it must run before OnRender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace ObjectedgeEffect
{
public class PluginSupportInfo : IPluginSupportInfo 
{
	public string Author { 
		get { return "Grey Heron (Alex Marlow)"; }
		}

	public string Copyright {
		get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes (typeof (AssemblyCopyrightAttribute), false) [0]).Copyright; }
		}

	public string DisplayName {
		get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes (typeof (AssemblyProductAttribute), false)[0]).Product; }
		}

	public Version Version {
		get { return GetType().Assembly.GetName().Version; }
		}

	public Uri WebsiteUri {
		get {  return new Uri("http://www.getpaint.net/redirect/plugins.html"); }
		}
     }



/// <summary>
/// Ties the support-info class above to this effect so the host can show its details.
/// </summary>
[PluginSupportInfo(typeof (PluginSupportInfo), DisplayName="Objectedge")]
    public class ObjectedgeEffectPlugin: PropertyBasedEffect
    {
		public static string StaticName { get { return "Object edge"; } }
		/// <summary>
		/// Loads an embedded image resource, building a new Bitmap on each read.
		/// </summary>
		public static Image StaticIcon { get { return new Bitmap(typeof(ObjectedgeEffectPlugin), "shade object test3.png"); } }

	public enum PropertyNames
	{
		Amount1,
		Amount2,
		Amount3,
		Amount4,
		Amount5,
		Amount6,
		Amount7,
		Amount8
	}

	public enum Amount8Options
	{	
		Amount8Option1,
		Amount8Option2,
		Amount8Option3
	}
	
	/// <summary>
	/// Initial values here are replaced from the config token in OnSetRenderInfo before any
	/// rendering.
	/// </summary>
	private int Amount1 = 10 ;
	private ColorBgra Amount2 = ColorBgra.FromBgr(0,0,0) ;
	private double Amount3 = 0.5 ;
	private ColorBgra Amount4 = ColorBgra.FromBgr(255,255,255) ;
	private double Amount5 = 0.5 ;
	private double Amount6 ;
	private bool Amount7 ;
	private byte Amount8 ;
    public ObjectedgeEffectPlugin()
        : base(StaticName, StaticIcon, "Object", EffectFlags.Configurable)
    {
    }

    protected override PropertyCollection OnCreatePropertyCollection()
    {
       List<Property> props = new List<Property>();

		// The blur radius is limited to 0..200 pixels; a larger radius spreads the alpha falloff
		// further inward, widening the edge band.
		props.Add(new Int32Property(PropertyNames.Amount1, 10, 0, 200));
		// Colours are stored as packed opaque 0xRRGGBB integers and default to the host's current
		// primary colour; the middle colour uses the secondary one.
		props.Add(new Int32Property(PropertyNames.Amount2, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0x000000, 0xffffff));
		props.Add(new DoubleProperty(PropertyNames.Amount3, 0.5, 0.0, 1.0));
		props.Add(new Int32Property(PropertyNames.Amount4, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255)), 0x000000, 0xffffff));
		props.Add(new DoubleProperty(PropertyNames.Amount5, 0.5, 0.0, 1.0));
		// Ranges from -1 to 1 and scales the divisor in Render, so it moves the balance between
		// edge and middle colour.
		props.Add(new DoubleProperty(PropertyNames.Amount6, 0, -1, 1));
		props.Add(new BooleanProperty(PropertyNames.Amount7, false));
		// The choice index becomes Amount8 in OnSetRenderInfo: 0 smooth, 1 abrupt, 2 stripey,
		// matching the switch cases in Render.
		props.Add(StaticListChoiceProperty.CreateForEnum<Amount8Options>(PropertyNames.Amount8, Amount8Options.Amount8Option1, false) );
			
       return new PropertyCollection(props);
    }

	protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
	{
		ControlInfo ci = CreateDefaultConfigUI(props);

		ci.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "blur radius (depth of edge)");

		ci.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "edge colour");
		ci.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.ColorWheel);
		
		ci.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "edge colour mix");
		ci.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
		ci.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
		ci.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);
		
		ci.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "middle colour");
		ci.SetPropertyControlType(PropertyNames.Amount4, PropertyControlType.ColorWheel);

		ci.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "middle colour mix");
		ci.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
		ci.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
		ci.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);

		// Negative values shrink the divisor in Render, pushing pixels towards the edge colour,
		// and positive values towards the middle colour, which the left and right words of this
		// label reflect.
		ci.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "edge                          blend                         middle");
		ci.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChange, 0.25);
		ci.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChange, 0.05);
		ci.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrement, 0.01);
		
		// An empty display name leaves only the checkbox text "swap colours" visible.
		ci.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
		ci.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "swap colours");

		ci.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "edge/middle transition");
		PropertyControlInfo amount8Control = ci.FindControlForPropertyName(PropertyNames.Amount8);
		amount8Control.SetValueDisplayName(Amount8Options.Amount8Option1, "smooth");
		amount8Control.SetValueDisplayName(Amount8Options.Amount8Option2, "abrupt");
		amount8Control.SetValueDisplayName(Amount8Options.Amount8Option3, "stripey/patterned.....use blend slider");
		
		return ci;
 
	}

    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
    {
        Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
        Amount2 = ColorBgra.FromOpaqueInt32((newToken.GetProperty<Int32Property>(PropertyNames.Amount2)).Value);
        Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
        Amount4 = ColorBgra.FromOpaqueInt32((newToken.GetProperty<Int32Property>(PropertyNames.Amount4)).Value);
        Amount5 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;
        Amount6 = ((Property<double>) newToken.GetProperty(PropertyNames.Amount6)).Value; 
        Amount7 = ((Property<bool>) newToken.GetProperty(PropertyNames.Amount7)).Value;
        // The choice property holds a boxed enum, so it is unboxed to int before narrowing to the
        // byte that the switch in Render tests.
        Amount8 = (byte)(int)((Property<object>)newToken.GetProperty(PropertyNames.Amount8)).Value;
        base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }

    protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
    {
		// Add help button to effect UI
		props[ControlInfoPropertyNames.WindowHelpContent].Value = 
			  "Object Edge          Grey Heron            Oct 2012";
		
		base.OnCustomizeConfigUIWindowProperties(props);
	}

    protected override void OnRender(Rectangle[] rois, int startIndex, int length)
    {
	    
        // Nothing to render when the host passes an empty slice of rectangles.
        if (length == 0) return;
    	
        for (int i = startIndex; i < startIndex + length; ++i)
        {
		
            Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
        }
	
	}
	
    /// <summary>
    /// Renders one rectangle in two passes: the blur writes into dst, then the loop reads each dst
    /// pixel's blurred alpha before overwriting that same pixel, so each pixel depends only on its
    /// own position.
    /// </summary>
    private void Render(Surface dst, Surface src, Rectangle rect) 
    {
		// A fresh blur effect and token are built for every rectangle, configured with the radius
		// from Amount1.
		GaussianBlurEffect blurEffect = new GaussianBlurEffect();
		PropertyBasedEffectConfigToken blurToken = new PropertyBasedEffectConfigToken(blurEffect.CreatePropertyCollection());
		blurToken.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1);
		blurEffect.SetRenderInfo(blurToken, new RenderArgs(dst), new RenderArgs(src));
		blurEffect.Render(new Rectangle[1]{rect}, 0, 1);
		
        ColorBgra CurrentPixel;
		ColorBgra edgeColour = Amount2;
		ColorBgra middleColour = Amount4;
		ColorBgra SrcPixel;
		
        int a;
		int b;
		int g;
		int r;
		int blurredAlpha;
		
        // These starting values are overwritten for every pixel before use.
        double blend = 0.5;
		
        int edB = 0;
		int edG=0;
		int edR = 0;
	
		int midB = 255;
		int midG = 255;
		int midR = 255;
		double mix;
		double inverseMix;

        for (int y = rect.Top; y < rect.Bottom; y++)
        {
            for (int x = rect.Left; x < rect.Right; x++)
            {
			
                SrcPixel = src[x,y];
                a = SrcPixel.A;
                b = SrcPixel.B;
                g = SrcPixel.G;
                r = SrcPixel.R;
                // Must be read before dst[x,y] is written at the end of this iteration, because
                // the blur result lives in the same surface.
                blurredAlpha = dst[x,y].A;

                CurrentPixel = src[x,y];
				
				// Example: source alpha 255 and blurred alpha 127 give a difference of 128; with
				// Amount6 0 the divisor is 128 and blend is 1.0, with Amount6 1 the divisor is 255
				// and blend is about 0.5, and with Amount6 -1 the divisor is 1, so any nonzero
				// difference saturates.
				blend = Math.Abs (a - blurredAlpha) / (128.0 + Amount6 * 127.0);
				
		
				switch(Amount8)
				{
				case 1:
					// Abrupt mode: any weight above 0.2 jumps to full outer colour, while smaller
					// weights keep their gradient value.
					if (blend > 0.2)
						{blend = 1.00;}
					break;
				case 2:
					// Stripey mode adds a tangent term whose frequency grows with Amount6, so
					// values repeat in bands; at Amount6 0 the term is tan(0) and blend is
					// unchanged, and large tangent values are cut back by the clamps below.
					blend += Math.Tan(blend * Math.PI * 16.0 * Amount6);
					break;
				case 0:
					break;
				}
	
				// The clamps keep inverseBlend and blend within 0..1, so the mix below stays a weighted
				// average of two in-range values.
				if (blend>1.0) {blend = 1.0;}
				if (blend<0.0) {blend = 0.0;}
				
				double inverseBlend = 1.0 - blend;
				mix = Amount3;
				inverseMix = 1.0 - mix;

                // Mixes the edge colour with the source pixel; with Amount3 0.5, a black edge
                // colour and source blue 200, the blue here is 0*0.5 + 200*0.5 = 100.
                edB= (int)((edgeColour.B * mix) + (CurrentPixel.B * inverseMix));
				edG= (int)((edgeColour.G * mix) + (CurrentPixel.G * inverseMix));
				edR= (int)((edgeColour.R * mix) + (CurrentPixel.R * inverseMix));
				
				mix = Amount5;
				inverseMix = 1.0 - mix;
				
				// The same mix for the middle colour, weighted by Amount5 instead.
				midB=(int)((middleColour.B*mix)+(CurrentPixel.B*inverseMix));
				midG=(int)((middleColour.G*mix)+(CurrentPixel.G*inverseMix));
				midR=(int)((middleColour.R*mix)+(CurrentPixel.R*inverseMix));		

				int innerB = midB;
				int innerG = midG;
				int innerR = midR;
				int outerB = edB;
				int outerG = edG;
				int outerR = edR;
				
				// Swapping exchanges only which mix counts as inner and which as outer; the blend
				// weight itself is unchanged.
				if (Amount7)
				{
					innerB = edB;
					innerG = edG;
					innerR = edR;	
					outerB = midB;
					outerG = midG;
					outerR = midR;		
				}
				
				// At blend 0 the pixel takes the inner values (middle mix unless swapped); at
				// blend 1 it takes the outer values.
				b = (int)(inverseBlend * innerB + blend * outerB);
				g = (int)(inverseBlend * innerG + blend * outerG);
				r = (int)(inverseBlend * innerR + blend * outerR);

				a = src[x,y].A; 
				
				// Pixels that are not fully opaque skip the gradient and get the outer colour
				// outright, keeping their own alpha.
				if (src[x,y].A < 255)
				{
					b = outerB;
					g = outerG;
					r = outerR;
					a = src[x,y].A;
				}
				
				// Clamping guards against values outside 0..255 before they are packed into the
				// output pixel.
				CurrentPixel = ColorBgra.FromBgra (Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r), Int32Util.ClampToByte(a));

                dst[x,y] = CurrentPixel;
            }
        }
    }
}
}
