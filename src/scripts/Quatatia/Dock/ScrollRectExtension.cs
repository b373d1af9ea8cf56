/*
 * Keeps a sibling ScrollRect's normalized scroll positions inside 0 to 1 every frame while
 * StayInbound is set, clamping each axis separately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Quatatia.Helper
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectExtension : MonoBehaviour
    {
        private ScrollRect _scrollRect;

        public bool StayInbound;

        /// <summary>
        /// Looks the ScrollRect up once and caches it; RequireComponent guarantees one exists on
        /// the same object.
        /// </summary>
        private ScrollRect scrollRect
        {
            get
            {
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponent<ScrollRect>();
                }
                return _scrollRect;
            }
        }

        /// <summary>
        /// Values below 0 or above 1 appear when content is pulled past its edges; each is snapped
        /// to the nearer end, so -0.2 becomes 0 and 1.3 becomes 1.
        /// </summary>
        public void KeepInBounds()
        {
            if (scrollRect.horizontalNormalizedPosition < 0)
            {
                scrollRect.horizontalNormalizedPosition = 0;
            }
            if (scrollRect.horizontalNormalizedPosition > 1)
            {
                scrollRect.horizontalNormalizedPosition = 1;
            }
            if (scrollRect.verticalNormalizedPosition < 0)
            {
                scrollRect.verticalNormalizedPosition = 0;
            }
            if (scrollRect.verticalNormalizedPosition > 1)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        public void Update()
        {
            if (StayInbound)
            {
                KeepInBounds();
            }
        }
    }
}
