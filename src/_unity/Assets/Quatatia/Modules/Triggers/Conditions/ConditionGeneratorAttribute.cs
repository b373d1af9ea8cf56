/*
 * Attribute for a class that names, through ConditionGeneratorClass, the type whose name
 * VOGeneratableCondition reports as its serialized type; a class may carry only one.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ConditionGeneratorAttribute : Attribute
    {
        public ConditionGeneratorAttribute(Type conditionGeneratorClass)
        {
            ConditionGeneratorClass = conditionGeneratorClass;
        }

        public Type ConditionGeneratorClass { get; private set; }
    }
}
