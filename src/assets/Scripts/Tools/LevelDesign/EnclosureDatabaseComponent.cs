/*
 * An enclosure variant of the database component. It exports an EnclosureDBInfo with the same
 * placement fields as the base class, plus the animal and need settings set in the inspector.
 */
using GalsaNia.Scripts.Tools;
using GalsaNia.Scripts.Tools.LevelDesign;
using UnityEngine;

namespace GalsaNia.Scripts.Tools.LevelDesign
{
    public class EnclosureDatabaseComponent : DatabaseComponent
    {
        public string AnimalId;
        public int AnimalAmount;
        public int NeedPlayDelta;
        public int NeedFoodDelta;
        public int NeedCareDelta;


        /// <summary>
        /// Rebuilds the base fields itself instead of calling the base method, so any change to
        /// DatabaseComponent.GetDBInfo has to be repeated here.
        /// </summary>
        public override IDBInfo GetDBInfo()
        {
            float rot = 0f;
            if (transform.childCount > 0)
            {
                foreach (Transform child in transform)
                {
                    rot = child.localEulerAngles.y;
                    break;
                }
            }

            var dbInfo = new EnclosureDBInfo
            {
                identifier = Identifier,
                type = Type,
                cell_x = X,
                cell_y = Z,
                // y/z switched due to coordinate scheme mismatch.
                cell_z = Y,
                rotation = rot,
                scale = transform.localScale.x,
                items = ContainedItems,
                animal_id = AnimalId,
                animal_amount = AnimalAmount,
                play = NeedPlayDelta,
                care = NeedCareDelta,
                food = NeedFoodDelta,
            };
            return dbInfo;
        }
    }
}
