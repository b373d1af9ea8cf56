/*
 * An abstract base for serializable task conditions. On top of VOCondition, every subclass must
 * supply an icon, an extra icon with its text, a tooltip and a click reaction.
 */
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using System;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public abstract class VOTaskCondition : VOCondition, ITaskCondition
    {	
        public abstract Sprite GetIcon();

        public abstract Sprite GetAdditionalIcon();

        public abstract string GetTooltip();

        public abstract void OnClick();

        public abstract string GetAdditionalIconText();
    }
}
