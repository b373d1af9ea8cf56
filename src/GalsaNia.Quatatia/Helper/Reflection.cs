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
        /// <summary>Copies the value of every public property of the source onto the target's property of that name, its setter private or not.</summary>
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
                if (targetProperty == null || targetProperty.GetSetMethod(true) == null
                    || !targetProperty.PropertyType.IsAssignableFrom(property.PropertyType))
                {
                    continue;
                }
                targetProperty.GetSetMethod(true).Invoke(target, new[] { property.GetValue(source, null) });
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
