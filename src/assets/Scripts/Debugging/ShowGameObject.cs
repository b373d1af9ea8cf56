/*
 * Sets every GameObject in its assigned list active once, when this component awakes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Scripts
{
    public class ShowGameObject : MonoBehaviour
    {
        public List<GameObject> GameObjects;

        void Awake()
        {
            foreach (GameObject each in GameObjects)
                each.SetActive(true);
        }
    }
}
