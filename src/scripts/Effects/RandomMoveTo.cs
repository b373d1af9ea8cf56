/*
 * Moves a UI effect object to a target with LeanTween tweens, then pops and shrinks it and returns
 * it to the pool. With the drop animation, it scales in, hops up 150 units and falls back with a
 * bounce while drifting sideways by a random offset. After a 0.5 second pause it then follows a
 * spline to the target. Without the drop animation, it tweens straight to the target. Both paths
 * end in Shake and then DestroyGameObject, which calls the callback, clears particles and pools
 * the object. A static history shared by all instances keeps the last four offsets so consecutive
 * drops spread out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Resource;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class RandomMoveTo : MonoBehaviour
    {
        private Vector3 _target;
        private bool _shake;
        private OnMoveTargetReached _onTargetReached;

        /// <summary>
        /// The sideways offsets, in anchored-position units, that a drop may pick from; none of
        /// them is zero.
        /// </summary>
        private float[] _randomOffsets = new float[] { -200f, -160f, -120f, -80f, 80f, 120f, 160f, 200f };

        //
        // Tool methods to store offset history
        //
        private static Queue<float> _lastRandomOffsets = new Queue<float>(4);

        //
        // Constructor
        // 
        public RandomMoveTo()
        {

        }


        //
        // Public methods
        //

        /// <summary>
        /// Starts move towards a target with support for randum xoffset and shake with tweens.
        /// </summary>
        /// <param name="target">Target</param>
        /// <param name="useRandomXOffset">Use random xoffset</param>
        /// <param name="onTargetReached">On target reached</param>
        /// <param name="showDropAnimation">Show drop animation</param>
        /// <param name="shake">Use shake</param>
        public void StartMove(Vector3 target, bool useRandomXOffset, OnMoveTargetReached onTargetReached = null, bool showDropAnimation = true, bool shake = true)
        {
            _shake = shake;
            _onTargetReached = onTargetReached;
            _target = target;
            if (showDropAnimation)
            {

                LeanTween.scale(gameObject, new Vector3(1f, 1f), 0.3f).setFrom(new Vector3(0.5f, 0.5f)).setEase(LeanTweenType.linear);

                RectTransform myTrans = (RectTransform)gameObject.transform;
                // Lifts the object 150 units first; the moveY tween below brings it back to its
                // original y.
                myTrans.anchoredPosition = new Vector2(myTrans.anchoredPosition.x, myTrans.anchoredPosition.y + 150);

                float randomOffset = 0f;
                if (useRandomXOffset)
                {
                    // At most four offsets are excluded from the eight candidates, so at least
                    // four remain and the index from Random.Range (exclusive upper bound) is
                    // always valid.
                    IEnumerable<float> element = _randomOffsets.Where(element2 => !_lastRandomOffsets.Contains(element2));
                    randomOffset = element.ElementAt(UnityEngine.Random.Range(0, element.Count()));
                }


                // Caps the history at four entries by dropping the oldest before adding the new
                // one.
                if (_lastRandomOffsets.Count >= 4)
                {
                    _lastRandomOffsets.Dequeue();
                }

                _lastRandomOffsets.Enqueue(randomOffset);

                // Both tweens last 0.8 seconds, and the spline phase starts when the horizontal
                // tween completes.
                LeanTween.moveX(myTrans, myTrans.anchoredPosition.x + randomOffset, 0.8f).setOnComplete(OnScaleComplete);
                LeanTween.moveY(myTrans, myTrans.anchoredPosition.y - 150, 0.8f).setEase(LeanTweenType.easeOutBounce);

            }

            else
                LeanTween.move(gameObject, _target, 0.75f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(Shake);
        }

        private void OnScaleComplete()
        {
            Vector3 start = transform.position;

            // The first and last points are duplicated as the spline's control points, so the path
            // starts exactly at the current position and ends exactly on the target.
            Vector3[] pts = new Vector3[5];
            pts[0] = start;
            pts[1] = start;
            pts[3] = _target;
            pts[4] = _target;

            Vector3 offset = _target - start;
            // Runs once, for index 2, which places the middle point halfway with x jittered by up
            // to 3. For example, start (0, 0, 0) and target (10, 4, 0) give a middle point of
            // (5±3, 2, 0).
            for (int i = 2; i <= 2; i++)
            {
                Vector3 temp = pts[i - 1] + offset / 2;
                temp.x += UnityEngine.Random.Range(-3f, 3f);
                pts[i] = temp;
            }

            LTSpline spline = new LTSpline(pts);

            // Waits 0.5 seconds, follows the path for 0.75 seconds, then shakes.
            LeanTween.moveSpline(gameObject, spline.pts, 0.75f).setOrientToPath(false).setDelay(0.5f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(Shake);
        }

        private void Shake()
        {
            if (_shake)
            {
                iTween.ShakeRotation(gameObject, new Vector3(0, 0, 30), 0.2f);
            }

            LeanTween.scale(gameObject, new Vector3(1.3f, 1.3f), 0.2f).setEase(LeanTweenType.easeOutBounce);
            // Pops the object up to 1.3 scale over 0.2 seconds, then shrinks it to zero from 0.22
            // seconds on, just after the pop ends; completion pools the object.
            LeanTween.scale(gameObject, new Vector3(0f, 0f), 0.1f).setEase(LeanTweenType.easeInQuad).setDelay(0.22f).setOnComplete(DestroyGameObject);
        }

        private void DestroyGameObject()
        {
            if (_onTargetReached != null)
            {
                // The callback runs before the particles are cleared and the object goes back to
                // the pool.
                _onTargetReached();
            }

            // make sure to clear any smoke story
            ParticleSystem particleSystem = gameObject.GetComponentsInChildren<ParticleSystem>().FirstOrDefault();
            if (particleSystem != null)
            {
                // Only the first particle system found among the children is cleared.
                particleSystem.Clear(true);
            }

            ServiceLocator.Instance.GetService<IGameObjectPool>().ReturnPrefabInstanceToPool(gameObject);
        }
    }
}
