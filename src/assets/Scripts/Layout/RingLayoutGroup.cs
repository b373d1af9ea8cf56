/*
 * Arranges UI children on a circular arc around a point chosen by the child alignment, and reports
 * a minimum height equal to the children's stacked heights plus spacing. Unity's layout system
 * calls CalculateLayoutInputVertical and then SetLayoutVertical. The horizontal pass does nothing,
 * so every position is set in the vertical pass. If more than one child exists at Start, Update
 * animates Fill from zero up to its configured value and re-runs SetLayoutVertical on each step.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

namespace GalsaNia.Scripts.Layout
{
    public class RingLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Distance, in the group's local units, from the center point to each child's center.
        /// </summary>
        public float Radius = 50;
        
        /// <summary>
        /// Angle in degrees where the arc begins. At 0 the angle fed to Cos/Sin puts the first
        /// position directly to the right of the center.
        /// </summary>
        [Range(0f, 360f)]
        public float StartOffset;
        
        /// <summary>
        /// Angular span in degrees that the children share. Start copies it into _maxFillValue,
        /// which is the target of the animation.
        /// </summary>
        [Range(0f, 360f)]
        public float Fill = 360;
        
        public DistributionMode Distribution;
        public CircleDirection Direction;

        public bool AnimateChildren;
        public float AnimationDuration = 1f;
        
        float _time = 0;
        /// <summary>
        /// Fill as it was at Start; the tween climbs from 0 toward this value and snaps to it at
        /// the end.
        /// </summary>
        float _maxFillValue = 0;
        
        /// <summary>
        /// Sum of child heights with one spacing between neighbours. For heights 20 and 30 with
        /// spacing 5: 20+5+30+5-5 = 55.
        /// </summary>
        float heightSum;
        
        public override float minHeight { get { return heightSum; } }
        public override float preferredHeight { get { return 0; } }
        public override float flexibleHeight { get { return 0; } }
        
        public float spacing;

        public override void CalculateLayoutInputVertical()
        {
            heightSum = 0;
            foreach (RectTransform child in rectChildren)
            {
                heightSum += child.rect.height + spacing;
            }

            // Takes off the spacing added after the last child, so n children contribute n-1 gaps.
            heightSum -= spacing;
        }

        public override void SetLayoutHorizontal()
        { }

        public override void SetLayoutVertical()
        {
            // Tests the raw transform child count, so this exits only when the group has no
            // children at all.
            if (transform.childCount == 0) return;
            
            float
                centerX = 0,
                centerY = 0;
            
            // Horizontal center measured from the rect's left edge: left alignments keep 0, center
            // alignments use half the width, right alignments use the full width.
            switch (childAlignment)
            {
                case TextAnchor.UpperCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                        centerX = rectTransform.rect.width / 2;
                    break;
                
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                        centerX = rectTransform.rect.width;
                    break;
            }
            
            // Vertical center measured from the bottom: lower alignments keep 0, middle alignments
            // use half the height, upper alignments use the full height.
            switch (childAlignment)
            {
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                        centerY = rectTransform.rect.height / 2;
                    break;
                
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                        centerY = rectTransform.rect.height;
                    break;
            }
            

            float fOffset = 0f;
            if (Distribution == DistributionMode.EvenOffset)
            {
                fOffset = (float) (Mathf.Deg2Rad * Fill / rectChildren.Count);
            }
            else
            {
                fOffset = (float) (Mathf.Deg2Rad * Fill / Mathf.Max(1, rectChildren.Count - 1));
            }

            for (int index = 0; index < rectChildren.Count; index++)
            {
                float angle = Distribution != DistributionMode.EvenOffset ? fOffset * index : (fOffset / 2) + fOffset * index;
                angle += (Mathf.Deg2Rad * StartOffset);

                // Negating after StartOffset has been added mirrors the whole ring, start offset
                // included, across the x axis.
                if (Direction == CircleDirection.Clockwise)
                {
                    angle = -angle;
                }

                var child = rectChildren[index];

                float elementX = centerX + (float)(Radius * Math.Cos(angle));
                float elementY = centerY + (float)(Radius * Math.Sin(angle));

                // Subtracts half the group's size so the bottom-left-based coordinates computed
                // above become offsets from the group's center.
                child.anchoredPosition = new Vector2(
                    elementX - (transform as RectTransform).rect.width / 2,
                    elementY - (transform as RectTransform).rect.height / 2
                );

                // Centering the pivot makes the computed point the child's middle, not one of its
                // corners.
                child.pivot = new Vector2(0.5f, 0.5f);
            }
        }

        protected override void Start()
        {
            base.Start();
            // The inspector value is overwritten: animation runs only when there are at least two
            // children.
            AnimateChildren = transform.childCount > 1;
            _maxFillValue = Fill;

            if (AnimateChildren)
            {
                // With Fill at 0, every child starts on the StartOffset angle and fans out as the
                // tween raises Fill.
                Fill = 0f;
            }
        }

        public void Update()
        {
            if (AnimateChildren)
            {
                TweenChildren();
            }
        }

        public void TweenChildren()
        {
            // Unscaled time keeps the animation running when Time.timeScale is zero.
            _time += Time.unscaledDeltaTime;
            // The tween stops once the duration has elapsed or once Fill reaches or passes the
            // target. The else branch then snaps Fill to the exact target and lays the children
            // out one last time.
            if (_time < AnimationDuration && Fill < _maxFillValue)
            {
                // Eases from 0 toward _maxFillValue over AnimationDuration, using the elapsed
                // time.
                Fill = (float)Tweener.BackEaseOut(_time, 0, _maxFillValue, AnimationDuration);
                SetLayoutVertical();
            }
            else
            {
                AnimateChildren = false;
                _time = 0;
                Fill = _maxFillValue;
                SetLayoutVertical();
            }
        }
    }
}
