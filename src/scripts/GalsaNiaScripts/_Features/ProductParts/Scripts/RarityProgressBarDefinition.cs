/*
 * A serializable pair of progress-bar sprites per rarity, looked up by UserPartViewModel.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts
{
    [Serializable]
    public class RarityProgressBarDefinition
    {
        public ProductRarity Rarity;
        public Sprite Background;
        public Sprite Foreground;
    }
}
