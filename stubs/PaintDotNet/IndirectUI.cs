// Stand-in of the host's plug-in API: what the effect sets for its dialog's controls, kept for the
// host to show.
using System.Collections.Generic;
using System.Linq;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.IndirectUI
{
    /// <summary>
    /// Only some of the host's names are here; the host's list also has entries such as
    /// DecimalPlaces, ShowResetButton and UseExponentialScale.
    /// </summary>
    public enum ControlInfoPropertyNames
    {
        DisplayName,
        Description,
        SliderSmallChange,
        SliderLargeChange,
        UpDownIncrement,
        SliderSmallChangeX,
        SliderLargeChangeX,
        UpDownIncrementX,
        SliderSmallChangeY,
        SliderLargeChangeY,
        UpDownIncrementY,
        StaticImageUnderlay,
        ButtonText,
        WindowTitle,
        WindowHelpContent,
        Watermark,
    }

    /// <summary>
    /// Only three control types are here, unlike the host's list, which also names the plain ones
    /// such as Slider, CheckBox and TextBox.
    /// </summary>
    public enum PropertyControlType
    {
        ColorWheel,
        AngleChooser,
        IncrementButton,
    }

    /// <summary>
    /// The dialog: one control for each property, in the collection's order.
    /// </summary>
    public sealed class ControlInfo
    {
        private readonly List<PropertyControlInfo> controls;

        internal ControlInfo(PropertyCollection properties)
        {
            controls = properties.Select(property => new PropertyControlInfo(property)).ToList();
        }

        public PropertyControlInfo FindControlForPropertyName(object propertyName)
        {
            string name = propertyName.ToString();
            PropertyControlInfo control = controls.Find(c => c.Property.Name == name);
            if (control == null)
            {
                throw new KeyNotFoundException("no control for a property named " + name);
            }
            return control;
        }

        public void SetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlPropertyName, object value)
        {
            FindControlForPropertyName(propertyName).ControlValues[controlPropertyName] = value;
        }

        public void SetPropertyControlType(object propertyName, PropertyControlType controlType)
        {
            FindControlForPropertyName(propertyName).ControlType = controlType;
        }
    }

    public sealed class PropertyControlInfo
    {
        private readonly Dictionary<object, string> valueDisplayNames = new Dictionary<object, string>();

        internal PropertyControlInfo(Property property)
        {
            Property = property;
            ControlValues = new Dictionary<ControlInfoPropertyNames, object>();
            ControlValues[ControlInfoPropertyNames.DisplayName] = property.Name;
        }

        public Property Property { get; private set; }

        /// <summary>
        /// The control chosen for the property, or null for the plain one of its type.
        /// </summary>
        public PropertyControlType? ControlType { get; internal set; }

        public Dictionary<ControlInfoPropertyNames, object> ControlValues { get; private set; }

        public void SetValueDisplayName(object value, string displayName)
        {
            valueDisplayNames[value] = displayName;
        }

        public string GetValueDisplayName(object value)
        {
            string displayName;
            return valueDisplayNames.TryGetValue(value, out displayName) ? displayName : value.ToString();
        }
    }
}
