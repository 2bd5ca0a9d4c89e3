// Stand-in of the host's plug-in API: the effect's settings as named, typed properties with their
// ranges, and the rules between them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PaintDotNet.PropertySystem
{
    public abstract class Property
    {
        private readonly bool readOnly;
        private object value;

        protected Property(object name, object defaultValue, bool readOnly)
        {
            Name = name.ToString();
            DefaultValue = defaultValue;
            this.value = defaultValue;
            this.readOnly = readOnly;
        }

        public string Name { get; private set; }

        public object DefaultValue { get; private set; }

        /// <summary>
        /// Set through a rule of the collection that holds it, or when created.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly || (Owner != null && Owner.IsMadeReadOnly(this)); }
        }

        /// <summary>
        /// The allowed values as text, or null where any value of the type is allowed.
        /// </summary>
        public virtual string Range
        {
            get { return null; }
        }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                if (ReadOnly)
                {
                    throw new InvalidOperationException(Name + " is read-only");
                }
                if (!IsAllowed(value))
                {
                    throw new ArgumentOutOfRangeException(null, Name + " = " + Format(value) + " is refused: allowed " + (Range ?? "values of its type"));
                }
                this.value = value;
            }
        }

        internal PropertyCollection Owner { get; set; }

        protected virtual bool IsAllowed(object newValue)
        {
            return newValue != null && newValue.GetType() == DefaultValue.GetType();
        }

        protected static string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public abstract class Property<T> : Property
    {
        protected Property(object name, T defaultValue, bool readOnly)
            : base(name, defaultValue, readOnly)
        {
        }

        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }

    /// <summary>
    /// A number between a minimum and a maximum, both allowed.
    /// </summary>
    public abstract class ScalarProperty<T> : Property<T>
        where T : struct, IComparable<T>
    {
        protected ScalarProperty(object name, T defaultValue, T minValue, T maxValue)
            : base(name, defaultValue, false)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; private set; }

        public T MaxValue { get; private set; }

        public override string Range
        {
            get { return Format(MinValue) + " .. " + Format(MaxValue); }
        }

        protected override bool IsAllowed(object newValue)
        {
            return newValue is T && ((T)newValue).CompareTo(MinValue) >= 0 && ((T)newValue).CompareTo(MaxValue) <= 0;
        }
    }

    public sealed class DoubleProperty : ScalarProperty<double>
    {
        public DoubleProperty(object name, double defaultValue, double minValue, double maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class Int32Property : ScalarProperty<int>
    {
        public Int32Property(object name, int defaultValue, int minValue, int maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class BooleanProperty : Property<bool>
    {
        public BooleanProperty(object name, bool defaultValue)
            : base(name, defaultValue, false)
        {
        }
    }

    /// <summary>
    /// A point whose coordinates each lie between those of the minimum and the maximum.
    /// </summary>
    public sealed class DoubleVectorProperty : Property<Pair<double, double>>
    {
        private readonly Pair<double, double> minValue;
        private readonly Pair<double, double> maxValue;

        public DoubleVectorProperty(object name, Pair<double, double> defaultValue, Pair<double, double> minValue, Pair<double, double> maxValue)
            : base(name, defaultValue, false)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public override string Range
        {
            get { return Format(minValue.First) + "," + Format(minValue.Second) + " .. " + Format(maxValue.First) + "," + Format(maxValue.Second); }
        }

        protected override bool IsAllowed(object newValue)
        {
            Pair<double, double> point = newValue as Pair<double, double>;
            return point != null
                && point.First >= minValue.First && point.First <= maxValue.First
                && point.Second >= minValue.Second && point.Second <= maxValue.Second;
        }
    }

    /// <summary>
    /// One of a fixed list of choices; for an enum, its members in order.
    /// </summary>
    public sealed class StaticListChoiceProperty : Property<object>
    {
        private StaticListChoiceProperty(object name, object[] choices, object defaultValue, bool readOnly)
            : base(name, defaultValue, readOnly)
        {
            ValueChoices = choices;
        }

        public object[] ValueChoices { get; private set; }

        public static StaticListChoiceProperty CreateForEnum<TEnum>(object name, TEnum defaultValue, bool readOnly)
            where TEnum : struct
        {
            object[] choices = Enum.GetValues(typeof(TEnum)).Cast<object>().ToArray();
            return new StaticListChoiceProperty(name, choices, defaultValue, readOnly);
        }

        public override string Range
        {
            get { return string.Join(", ", ValueChoices); }
        }

        protected override bool IsAllowed(object newValue)
        {
            return Array.IndexOf(ValueChoices, newValue) >= 0;
        }
    }

    /// <summary>
    /// The properties of an effect, in order, looked up by name; an enum member and its name as a
    /// string are the same name.
    /// </summary>
    public sealed class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> properties;
        private readonly List<PropertyCollectionRule> rules;

        public PropertyCollection(IEnumerable<Property> properties)
            : this(properties, new PropertyCollectionRule[0])
        {
        }

        public PropertyCollection(IEnumerable<Property> properties, IEnumerable<PropertyCollectionRule> rules)
        {
            this.properties = properties.ToList();
            this.rules = rules.ToList();
            foreach (Property property in this.properties)
            {
                property.Owner = this;
            }
        }

        public Property this[object name]
        {
            get
            {
                string key = name.ToString();
                Property property = properties.Find(p => p.Name == key);
                if (property == null)
                {
                    throw new KeyNotFoundException("no property named " + key);
                }
                return property;
            }
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal bool IsMadeReadOnly(Property property)
        {
            return rules.Any(rule => rule.MakesReadOnly(this, property));
        }
    }

    public abstract class PropertyCollectionRule
    {
        internal abstract bool MakesReadOnly(PropertyCollection properties, Property property);
    }

    /// <summary>
    /// The target property is read-only while the source boolean is true, or while it is false
    /// when inverse is set.
    /// </summary>
    public sealed class ReadOnlyBoundToBooleanRule : PropertyCollectionRule
    {
        private readonly string targetName;
        private readonly string sourceName;
        private readonly bool inverse;

        public ReadOnlyBoundToBooleanRule(object targetPropertyName, object sourcePropertyName, bool inverse)
        {
            targetName = targetPropertyName.ToString();
            sourceName = sourcePropertyName.ToString();
            this.inverse = inverse;
        }

        internal override bool MakesReadOnly(PropertyCollection properties, Property property)
        {
            return property.Name == targetName && (bool)properties[sourceName].Value != inverse;
        }
    }
}
