/*
 * Attribute for a class that names, through ActionClass, the type whose name VOGeneratableAction
 * reports as its serialized type.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions.Generation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ActionGeneratorAttribute : Attribute
    {
        public ActionGeneratorAttribute(Type actionGeneratorClass)
        {
            ActionClass = actionGeneratorClass;
        }

        public Type ActionClass { get; private set; }
    }
}
