/*
 * Shows one navigation point per page of a swipe list and hides its container when there are fewer
 * than two pages. Setting List subscribes to the provider's OnSubsetChanged, and UpdateNavBar
 * rebuilds the points from the provider's PageCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListNavBar : MonoBehaviour
    {
        public GameObject NavPointPrefab;
        public GameObject NavBarToDisable;
        public int ToggleGroup = 10;
        public bool DontDisable;

        private ISwipeListContentProvider _list;
        private List<GameObject> _navPoints;

        /// <summary>
        /// Moves the subscription from the old provider to the new one; the new value must be
        /// non-null.
        /// </summary>
        public ISwipeListContentProvider List
        {
            get { return _list; }
            set
            {
                if (_list != null)
                {
                    _list.OnSubsetChanged -= OnPageChanged;
                }
                _list = value;
                _list.OnSubsetChanged += OnPageChanged;
            }
        }

        /// <summary>
        /// List must be set before this runs.
        /// </summary>
        public void UpdateNavBar()
        {
            if (!DontDisable)
            {
                if (NavBarToDisable == null)
                {
                    NavBarToDisable = transform.parent.gameObject;
                }

                // Unless DontDisable is set, fewer than two pages hide the container (the parent
                // by default) and leave the old points untouched.
                if (List.PageCount < 2)
                {
                    NavBarToDisable.gameObject.SetActive(false);
                    return;
                }

                if (!NavBarToDisable.gameObject.activeSelf)
                {
                    NavBarToDisable.gameObject.SetActive(true);
                }
            }
            // Destroys any previous points before new ones are made, so repeated calls do not
            // accumulate them.
            if (_navPoints == null)
            {
                _navPoints = new List<GameObject>();
            }

            else if (_navPoints.Count > 0)
            {
                foreach (GameObject go in _navPoints)
                {
                    NGUITools.Destroy(go);
                }
                _navPoints = new List<GameObject>();
            }

            // Points are added in page order, so a point's index in _navPoints equals its page
            // index.
            for (int i = 0; i < List.PageCount; i++)
            {
                GameObject go = NGUITools.AddChild(gameObject, NavPointPrefab);

                _navPoints.Add(go);
            }
            // The first point's Toggle is selected; with zero pages, reachable only with
            // DontDisable set, one point is still created.
            if (_navPoints.Count > 0)
            {
                _navPoints[0].GetComponent<Toggle>().Select();
            }
            else
            {
                GameObject go = NGUITools.AddChild(gameObject, NavPointPrefab);
                _navPoints.Add(go);
            }
        }

        /// <summary>
        /// Jumps to the page whose index matches the clicked point's position in the list.
        /// </summary>
        private void OnNavButtonClicked(GameObject go)
        {
            if (gameObject.activeInHierarchy)
            {
                List.JumpToPage(_navPoints.IndexOf(go));
            }
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            if (gameObject.activeInHierarchy)
            {
                if (_navPoints.Count > _list.CurrentPageIndex)
                {
                    if (_list.CurrentPageIndex >= 0)
                    {
                    }
                }
            }
        }
    }
}
