/*
 * Keeps an animation's named values as text in a serializable list and reads them back as the type
 * asked for. SetProperty writes through the invariant culture and GetProperty converts with it
 * too, so a value written on any device reads back the same. A missing or unconvertible property
 * yields the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.Animations;

namespace GalsaNia.Unity.AnimationSystem.Config
{
    /// <summary>
    /// The named values of an animation or an animation event, read as the type asked for.
    /// </summary>
    [Serializable]
    public class AnimationProperties
    {
        public List<Property> Items = new List<Property>();

        public AnimationProperties()
        {
        }

        public AnimationProperties(IEnumerable<Property> items)
        {
            Items.AddRange(items);
        }

        public bool HasProperty(string name)
        {
            return Find(name) != null;
        }

        /// <summary>The value of the property, or defaultValue if there is none or it does not read as T.</summary>
        public T GetProperty<T>(string name, T defaultValue)
        {
            Property property = Find(name);
            if (property == null || property.Value == null)
            {
                return defaultValue;
            }
            try
            {
                // Unwraps nullable targets: asking int? of "3" converts to int 3, which the cast
                // then boxes into int?.
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsEnum)
                {
                    // Enum names match regardless of case; an unknown name throws
                    // ArgumentException, which is caught below.
                    return (T)Enum.Parse(type, property.Value, true);
                }
                return (T)Convert.ChangeType(property.Value, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        public void SetProperty(string name, object value)
        {
            Property property = Find(name);
            if (property == null)
            {
                property = new Property { Name = name };
                Items.Add(property);
            }
            property.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private Property Find(string name)
        {
            // Only the first item with the name is read or updated here, so later duplicates stay
            // hidden.
            return Items.FirstOrDefault(p => p.Name == name);
        }
    }
}
