// Stand-in for the FatturaElettronica library (no registry here serves it): the XML writing and
// reading that every invoice element shares, following ../shared/fatturapa.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace FatturaElettronica.Core
{
    /// <summary>
    /// An element whose public properties are its child elements, written in declaration order. A new
    /// instance already holds every child element object and an empty list for every repeated one.
    /// </summary>
    public abstract class BaseClassSerializable
    {
        protected BaseClassSerializable()
        {
            foreach (var property in Properties(GetType()))
            {
                if (IsElement(property.PropertyType) || IsList(property.PropertyType))
                    property.SetValue(this, Activator.CreateInstance(property.PropertyType));
            }
        }

        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite)
                .OrderBy(p => Depth(p.DeclaringType)).ThenBy(p => p.MetadataToken);
        }

        private static int Depth(Type type)
        {
            return type == null ? 0 : 1 + Depth(type.BaseType);
        }

        private static bool IsElement(Type type) => typeof(BaseClassSerializable).IsAssignableFrom(type);

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>
        /// The element, or null when it has nothing to write.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var children = Properties(GetType()).SelectMany(p => ToXElements(p.Name, p.GetValue(this))).ToList();
            return children.Any() ? new XElement(name, children) : null;
        }

        private static IEnumerable<XElement> ToXElements(string name, object value)
        {
            if (value is BaseClassSerializable element)
                return new[] { element.ToXElement(name) }.Where(e => e != null);
            if (value is IList list && !(value is byte[]))
                return list.Cast<object>().SelectMany(item => ToXElements(name, item));
            var text = Format(value);
            return string.IsNullOrEmpty(text) ? new XElement[0] : new[] { new XElement(name, text) };
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case decimal number: return number.ToString("0.00######", CultureInfo.InvariantCulture);
                case DateTime date: return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case byte[] bytes: return Convert.ToBase64String(bytes);
                case IFormattable other: return other.ToString(null, CultureInfo.InvariantCulture);
                default: return value?.ToString();
            }
        }

        /// <summary>
        /// Fills the properties from the child elements of the same name; unknown elements are skipped.
        /// </summary>
        public void FromXElement(XElement element)
        {
            var properties = Properties(GetType()).ToDictionary(p => p.Name);
            foreach (var child in element.Elements())
            {
                if (!properties.TryGetValue(child.Name.LocalName, out var property))
                    continue;
                if (IsList(property.PropertyType))
                    ((IList)property.GetValue(this)).Add(Parse(property.PropertyType.GetGenericArguments()[0], child));
                else
                    property.SetValue(this, Parse(property.PropertyType, child));
            }
        }

        private static object Parse(Type type, XElement element)
        {
            if (IsElement(type))
            {
                var value = (BaseClassSerializable)Activator.CreateInstance(type);
                value.FromXElement(element);
                return value;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(byte[]))
                return Convert.FromBase64String(element.Value);
            if (type == typeof(DateTime))
                return DateTime.ParseExact(element.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            return Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
        }
    }
}
