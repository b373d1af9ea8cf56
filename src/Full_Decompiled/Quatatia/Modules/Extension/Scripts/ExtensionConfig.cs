/*
 * Editor-side description of one park extension that converts its scene placement and inspector
 * values into a VOParkExtension template. GetTemplateData takes the id from the GameObject name,
 * the cell origin from the transform position and the price from GetPrice. Prerequisites are
 * referenced as other ExtensionConfig objects and stored by their GameObject names.
 */
using GalsaNia.Scripts.Tools.LevelDesign;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Extension.Scripts
{
    public class ExtensionConfig : SnappableObject
    {
        public int RequiredLevel = 1;
        public ExtensionConfig[] PrevExtensions;

        public int Width;
        public int Height;

        public uint Default;
        public uint Premium;

        public bool UnlockedWithAction;

        public VOParkExtension GetTemplateData()
        {
            VOParkExtension extension = new VOParkExtension();
            extension.id = gameObject.name;
            extension.Level = RequiredLevel;
            extension.Width = Width;
            extension.Height = Height;
            // The cast truncates toward zero, so a position of 3.7 gives cell 3. World z becomes
            // CellY and world height y becomes CellZ.
            extension.CellX = (int) this.transform.position.x;
            extension.CellY = (int) this.transform.position.z;
            extension.CellZ = (int) this.transform.position.y;

            // Each prerequisite is stored as its GameObject name, matching how the id is set
            // above.
            extension.PrevExtensions = this.PrevExtensions.Select(e => e.gameObject.name).ToList();
            extension.Price = this.GetPrice();
            extension.UnlockedByAction = this.UnlockedWithAction;
            return extension;
        }

        /// <summary>
        /// Default 100 with Premium 0 gives one Default price. Default 0 with Premium 5 gives one
        /// Premium price. Both non-zero gives a composite holding Default then Premium. Both zero
        /// gives null.
        /// </summary>
        IBasePrice GetPrice()
        {
            VOPrice d = null;
            VOPrice p = null;

            if (this.Default > 0)
            {
                d = new VOPrice(this.Default, Currency.Default);
                if (this.Premium == 0)
                {
                    return d;
                }
            }

            if (this.Premium > 0)
            {
                p = new VOPrice(this.Premium, Currency.Premium);
                if (this.Default == 0)
                {
                    return p;
                }
            }

            if (d != null && p != null)
            {
                return new VOCompositePrice() { Prices = new List<IBasePrice>() { d, p } };
            }

            return null;
        }
    }
}
