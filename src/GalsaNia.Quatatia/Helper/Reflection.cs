using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Small reflection helpers: copying an object's values onto another, listing a type's constants.
    /// </summary>
    public static class Reflection
    {
        /// <summary>Copies every public property the target can write from the source onto the target.</summary>
        public static void CopyProperties(object source, object target)
        {
            if (source == null || target == null)
            {
                return;
            }
            var targetType = target.GetType();
            foreach (var property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                var targetProperty = targetType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (targetProperty == null || !targetProperty.CanWrite || targetProperty.GetSetMethod() == null
                    || !targetProperty.PropertyType.IsAssignableFrom(property.PropertyType))
                {
                    continue;
                }
                targetProperty.SetValue(target, property.GetValue(source, null), null);
            }
        }

        /// <summary>The public constants of the type (and of its base types).</summary>
        public static IEnumerable<FieldInfo> GetConstants(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(field => field.IsLiteral && !field.IsInitOnly)
                .ToList();
        }
    }
}
