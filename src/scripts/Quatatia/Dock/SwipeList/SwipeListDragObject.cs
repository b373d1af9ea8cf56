/*
 * Holds back a drag until the pointer has left its press position by more than both thresholds,
 * scaled from 96 DPI to the screen's DPI. Until then the base drag handlers are not called.
 */
using System;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListDragObject : DragObject
    {
        [Range(0f, 2048f)]
        public
            int
            ThresholdX;

        [Range(0f, 2048f)]
        public
            int
            ThresholdY;

        private
            bool
            _startedDragging;

        /// <summary>
        /// Reference DPI; thresholds are given for this density and also used when the screen
        /// reports no DPI.
        /// </summary>
        private
            int
            baseDpi = 96;

        /// <summary>
        /// Only resets the flag, so the base begin-drag call waits until OnDrag sees enough
        /// movement.
        /// </summary>
        public override
            void
            OnBeginDrag(PointerEventData eventData)
        {
            _startedDragging = false;
        }
        public override void OnDrag(PointerEventData eventData)
        {
            if (_startedDragging == false)
            {
                // Both axes must pass: with ThresholdX 20 on a 192 DPI screen the limit is
                // 20*192/96 = 40 pixels, and with integer math 20 at 100 DPI gives 20.
                if (Math.Abs(eventData.position.x - eventData.pressPosition.x) >
                    ThresholdX*(Screen.dpi > 0 ? (int) Screen.dpi : baseDpi)/baseDpi)
                {
                    if (Math.Abs(eventData.position.y - eventData.pressPosition.y) >
                        ThresholdY*(Screen.dpi > 0 ? (int) Screen.dpi : baseDpi)/baseDpi)
                    {
                        _startedDragging = true;
                        // Starts the base drag late, in the same call that first passes the
                        // thresholds, before base.OnDrag runs.
                        base.OnBeginDrag(eventData);
                    }
                }
            }

            if (_startedDragging)
            {
                base.OnDrag(eventData);
            }
        }

        /// <summary>
        /// Clears the flag after the base end so the next press again waits for the thresholds.
        /// </summary>
        protected override void InternalEndDrag(PointerEventData eventData)
        {
            base.InternalEndDrag(eventData);
            _startedDragging = false;
        }
    }
}
