/*
 * A level-design component that runs in edit mode, inherits grid snapping, and exports its
 * placement as a DBInfo record. Cell coordinates come from rounding the world position, and world
 * y and z are swapped when written out. When the object is selected, it draws a database icon
 * above it in the scene view, plus an extra icon for barricade and animal types.
 */
using GalsaNia.Scripts.Tools.LevelDesign;
using UnityEngine;

namespace GalsaNia.Scripts.Tools
{
    [ExecuteInEditMode]
    public class DatabaseComponent : SnappableObject, IDatabaseComponent
    {
        public string Identifier;
        public string Type;
        public ContainedItem[] ContainedItems;
        public string[] IgnoreExtensions;

        public GameObject GameObject { get { return gameObject; } }

        public virtual IDBInfo GetDBInfo()
        {
            // Rotation is taken from the first child's local y angle only. With no children, it
            // stays 0.
            float rot = 0f;
            if (transform.childCount > 0)
            {
                foreach (Transform child in transform)
                {
                    rot = child.localEulerAngles.y;
                    break;
                }
            }

            var dbInfo = new DBInfo
            {
                identifier = Identifier,
                type = Type,
                cell_x = X,
                cell_y = Z,
                // y/z switched due to coordinate scheme mismatch.
                cell_z = Y,
                rotation = rot,
                scale = transform.localScale.x,
                items = ContainedItems
            };
            return dbInfo;
        }

        public void OnEnable()
        {
        }

        /// <summary>
        /// Mathf.RoundToInt rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public int X { get { return Mathf.RoundToInt(transform.position.x); } }
        public int Y { get { return Mathf.RoundToInt(transform.position.y); } }
        public int Z { get { return Mathf.RoundToInt(transform.position.z); } }


        public void OnDrawGizmosSelected()
        {
            Gizmos.DrawIcon(transform.position + new Vector3(0.0f, 1.0f, 0f), "icon_database");
            // Only the types "barricade" and "animal" get a second icon, placed one unit to the
            // right of the database icon.
            switch (Type)
            {
                case "barricade":
                    Gizmos.DrawIcon(transform.position + new Vector3(1.0f, 1.0f, 0f), "icon_barricade");
                    break;

                case "animal":
                    Gizmos.DrawIcon(transform.position + new Vector3(1.0f, 1.0f, 0f), "icon_animal");
                    break;
            }
        }
    }
}
