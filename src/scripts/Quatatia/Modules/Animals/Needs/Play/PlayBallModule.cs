/*
 * Moves and animates a play ball inside an enclosure. One of the Find methods picks a target cell
 * and stores it in NextCell, and MoveToFreeSpace then moves the entity's spatial cell there at
 * once. Unless it is the first placement, MoveToFreeSpace also starts a chain of LeanTween bounces
 * on the prefab, and a blob shadow follows the ball on the ground. The Moving flag blocks
 * overlapping animations until the final tween completes, and that completion fires
 * AnimationDoneCallback. Both Find methods read Owner, so the module must already be attached to
 * an entity.
 */
using System;
using System.Linq;
using Assets.Scripts.Motion;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;
using Vectrics;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class PlayBallModule : IGameEntityModule, IDisposable
    {
        /// <summary>
        /// Invoked by OnTweenComplete when the last rolling tween finishes, and also when pending
        /// tweens are cancelled with completion; Dispose clears it.
        /// </summary>
        public System.Action AnimationDoneCallback;
        EnclosureDataProvider _enclosure;
        private IStageManager _stageManager;
        private Cell _nextCell;
        private const float _minJumpMagnitude = 2.0f;
        /// <summary>
        /// _blobShadow and _moveObject are assigned by TweenDoubleBounce. They stay null until the
        /// first animated move, which is why CancelTweens checks for null.
        /// </summary>
        private GameObject _blobShadow;
        private GameObject _moveObject;

        public PlayBallModule(EnclosureDataProvider enclosure, IStageManager stageMan)
        {
            _enclosure = enclosure;
            _stageManager = stageMan;

            Moving = false;
            Disabled = false;
        }

        public GameEntity Owner { get; set; }

        public EnclosureDataProvider Enclosure {
            get { return _enclosure; }
        }

        public bool Disabled { get; set; }

        public bool Moving { get; private set; }

        public Cell NextCell { get { return _nextCell; } }
        public Cell PreviousCell { get; private set; }

        /// <summary>
        /// Builds the free inner cells of the enclosure, skipping cells that any contained object
        /// occupies, including the ball itself. It then tries each animal, farthest from the ball
        /// first. The first animal that yields a candidate decides the new target. If no animal
        /// yields one, NextCell and PreviousCell stay unchanged.
        /// </summary>
        public void FindRandomFreeCell()
        {
            var stage = _stageManager.GetStageByEntity(_enclosure.Owner);
            var alreadyUsedCells = new CellSet(0, 0, 0, 0, 0, 1); //fake cell so it doesnt fail

            foreach (var containedObject in _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjects())
            {
                alreadyUsedCells.Add(containedObject.Spatial.OccupiedCells);
            }

            var validCells = _enclosure.Owner.GetModule<BorderModule>().InnerCells.Except(alreadyUsedCells);
            // Sorted in descending order of squared distance from the animal's root to the ball,
            // so the animals farthest from the ball are tried first.
            var animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedModules<AnimalMotionModule>().OrderByDescending(e => e.RootPosition.DistanceSquared(HordeBridge.V2(Owner.Spatial.Cell.ToWorldPos())));

            foreach (var animal in animals)
            {
                // Heavier animals need less clearance. A mass of 4 gives ceil(7.5) = 8, and a mass
                // of 30 or more gives 1.
                var minimalDist = (float)Math.Ceiling(30 / animal.Mass);
               
                var navNodes = stage.NavGrid.SampleRegion(animal.Body.CalculateAABB(minimalDist));

                var navDist = 0f;
                Cell dest = null;
                
     
                foreach (var navNode in navNodes)
                {
                    var cell = HordeBridge.V3(navNode.Center).FromWorldToCell();
                    var fullDist = navNode.Center.Distance(animal.RootPosition);
                    var distToBall = navNode.Center.DistanceSquared(HordeBridge.V2(Owner.Spatial.Cell.ToWorldPos()));

                    // Keeps the node farthest from the ball that is also far enough from this
                    // animal and lies on a free cell. Because navDist starts at 0 and the test is
                    // strict, a node exactly at the ball never wins, and the first of any equal
                    // distances is kept.
                    if (distToBall > navDist && fullDist >= minimalDist && validCells.Contains(cell))
                    {
                        navDist = distToBall;
                        dest = cell;
                    }
                }

                if (dest != null)
                {
                    PreviousCell = _nextCell;
                    _nextCell = dest;
                    break;
                }
            }
        }
        

        /// <summary>
        /// Used for a drag. Picks the farthest free cell that lies within twice the drag length and
        /// whose direction from the ball is within about 25.8 degrees of dir (cosine at least 0.9).
        /// If no cell passes, the target is unchanged.
        /// </summary>
        public void FindCellInDirection(Vector3 dir)
        {
            var stage = _stageManager.GetStageByEntity(_enclosure.Owner);
            var alreadyUsedCells = new CellSet(0, 0, 0, 0, 0, 1); //fake cell so it doesnt fail

            foreach (var containedObject in _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjects())
            {
                alreadyUsedCells.Add(containedObject.Spatial.OccupiedCells);
            }

            var validCells = _enclosure.Owner.GetModule<BorderModule>().InnerCells.Except(alreadyUsedCells);
            var maxdist = 0f;
            Cell dest = null;

            foreach (var cell in validCells)
            {
                var cellDist = cell.Distance(Owner.Spatial.Cell);
                var cellDir = cell.ToWorldPos() - Owner.Spatial.Cell.ToWorldPos();

                if (cellDist > maxdist && cellDist <= dir.magnitude * 2 && Vector3.Dot(cellDir.normalized, dir.normalized) >= 0.9f)
                {
                    maxdist = cellDist;
                    dest = cell;
                }
            }

            if (dest != null)
            {
                PreviousCell = _nextCell;
                _nextCell = dest;
            }
        }

        /// <summary>
        /// Does nothing when there is no target or the ball already sits on it. The entity's cell
        /// changes immediately, and only non-initial moves are animated; SpawnBall uses
        /// initial=true to place the ball without animation.
        /// </summary>
        public void MoveToFreeSpace(bool initial = false)
        {
            if (_nextCell != null && _nextCell != Owner.Spatial.Cell)
            {
                Owner.Spatial.MoveTo(_nextCell);

                if (!initial)
                {
                    // Cancelling with completion runs any pending OnTweenComplete. Resetting
                    // Moving lets the new bounce start instead of hitting the early return in
                    // TweenDoubleBounce.
                    CancelTweens(true);
                    var endpos = _nextCell.ToWorldPos();
                    endpos.y = 0;

                    TweenDoubleBounce((Owner.Renderer as MeshRenderModule).PrefabInstance, endpos, 3.0f);
                }
            }
        }

        void OnTweenComplete()
        {
            Moving = false;
            
            if (AnimationDoneCallback != null)
                AnimationDoneCallback();
        }

        private void CancelTweens(bool callComplete)
        {
            if (_moveObject != null)
            {
                LeanTween.cancel(_moveObject, callComplete);
                LeanTween.cancel(_moveObject.transform.GetChild(0).gameObject, callComplete);
            }
            Moving = false;
        }

        /// <summary>
        /// Expects this prefab layout: child 0 is the moving part, its child 0 is the mesh that
        /// rolls, and child 1 is the shadow. The path is split into decaying hops of 0.25 s each,
        /// chained by delays, followed by a final eased roll over the remaining distance.
        /// </summary>
        void TweenDoubleBounce(GameObject obj, Vector3 endPos, float bounceHeight)
        {
            if (Moving)
                return;

            Moving = true;
            var time = 0.25f;
            var ball = obj.transform.GetChild(0).gameObject;
            var actualBall = obj.transform.GetChild(0).GetChild(0).gameObject;
            var blobShadow = obj.transform.GetChild(1).gameObject;
            _blobShadow = blobShadow;
            _moveObject = ball;

            var startPos = ball.transform.position;
            // The comparison uses the unflattened start, so a ball with the same x and z but above
            // the ground still animates down.
            if (startPos == endPos)
            {
                Moving = false;
                return;
            }
            startPos.y = 0;

            ball.transform.position = startPos;

            var dir = endPos - startPos;
            // floor(length / 3), clamped to between 3 and 7. A length of 5 gives 3 hops, 10 gives
            // 3, and 24 gives 7.
            var numFalloffs = (int)Math.Max(Math.Min(7, Math.Floor((double)(dir.magnitude / 3.0f))), 3.0f);
            float restDist = 0.0f;
            // For 3 hops the cumulative fractions are 0.22, 0.407 and about 0.566, which leaves
            // about 0.434 of the path for the final roll.
            var steps = CalcFalloffSteps(0.22f, numFalloffs, out restDist);
            var distNormalize = dir.magnitude * restDist;

            // Overrides the bounceHeight argument with length / 5, capped at 3; a length of 10
            // gives a first arc 2 units high.
            bounceHeight = Math.Min(3, dir.magnitude / 5.0f);

            LeanTween.move(ball, CalcArc(startPos, startPos + dir * steps[0], bounceHeight), time).setEase(LeanTweenType.linear).setOnUpdateVector3(OnUpdateBallPos);
            // Squash effect: back to full scale over the first half of the hop, then flattened to
            // 0.75 in y for the landing.
            LeanTween.scale(ball, Vector3.one, time / 2.0f);
            LeanTween.scale(ball, new Vector3(1.0f, 0.75f, 1.0f), time / 2.0f).setDelay(time / 2.0f);

            var totallTime = time;
            for (int i = 1; i < steps.Length; i++)
            {
                var stepTime = time;

                // Each later hop starts where the previous one ended, at half the previous height.
                // Its landing squash softens with i (0.84, then 0.86, and so on), and the total
                // delay grows by 0.25 s per hop.
                LeanTween.move(ball, CalcArc(startPos + dir * steps[i - 1], startPos + dir * steps[i], bounceHeight * Mathf.Pow(0.5f, i)), stepTime).setEase(LeanTweenType.linear).setDelay(totallTime).setOnUpdateVector3(OnUpdateBallPos);
                LeanTween.scale(ball, Vector3.one, stepTime / 2.0f).setDelay(totallTime);
                LeanTween.scale(ball, new Vector3(1.0f, 0.82f + 0.02f * i, 1.0f), stepTime / 2.0f).setDelay(totallTime + stepTime / 2.0f);
                totallTime += stepTime;
            }

            // rotationTime is 0.5 / lastDist. For a length of 10 with 3 hops, lastDist is about
            // 1.59, giving about 0.315. The roll then lasts 4.34 × 0.315, about 1.37 s.
            var lastDist = (dir * steps[steps.Length - 1] - dir * steps[steps.Length - 2]).magnitude;
            var rotationTime = time / lastDist * 2.0f;

            // Rolls about the horizontal axis perpendicular to dir by 90 degrees per unit of
            // travel, spread across all the hops plus the final roll.
            LeanTween.rotateAroundLocal(actualBall, -Vector3.Cross(dir, Vector3.up), dir.magnitude * 90.0f, totallTime + distNormalize * rotationTime).setEase(LeanTweenType.easeOutSine);
            LeanTween.scale(ball, Vector3.one, time / 4.0f).setDelay(totallTime);
            // Only this last tween has a completion handler, so Moving stays true until the ball
            // comes to rest.
            LeanTween.move(ball, endPos, distNormalize * rotationTime).setEase(LeanTweenType.easeOutSine).setDelay(totallTime).setOnComplete(OnTweenComplete).setOnUpdateVector3(OnUpdateBallPos);
            actualBall.transform.rotation = new Quaternion();
        }

        /// <summary>
        /// Keeps the shadow under the ball at ground level. The shadow shrinks as the ball rises,
        /// with height measured against 3 units.
        /// </summary>
        private void OnUpdateBallPos(Vector3 obj)
        {            
            _blobShadow.transform.position = new Vector3(_moveObject.transform.position.x, 0.0f, _moveObject.transform.position.z);
            var scale = 1.0f - CgMath.Lerp(0.0f, 0.8f, _moveObject.transform.position.y / 3.0f) ;
            _blobShadow.transform.localScale = new Vector3(scale, scale, scale);
        }       

        /// <summary>
        /// Returns cumulative fractions of the path, where each hop is 0.85 times the length of the
        /// previous one. restDist is the fraction left after the last hop. number must be at least
        /// 2, because res[1] is always written.
        /// </summary>
        private float[] CalcFalloffSteps(float startDist, int number, out float restDist)
        {
            var res = new float[number];
            res[0] = startDist;
            res[1] = startDist + startDist * 0.85f;

            for (int i = 2; i < number; i++)
            {
                var dist = res[i - 1] - res[i - 2];
                res[i] = res[i - 1] + dist * 0.85f;
            }

            restDist = 1.0f - res[number - 1];
            return res;
        }

        /// <summary>
        /// Returns a four-point LeanTween bezier path whose two control points are both the raised
        /// midpoint, which gives a symmetric arc.
        /// </summary>
        private Vector3[] CalcArc(Vector3 startPos, Vector3 endPos, float bounceHeight)
        {
            var highest = startPos + (endPos - startPos) / 2;
            highest.y += bounceHeight;

            var pathOfArc = new Vector3[]
                         {
                         startPos,
                         highest,
                         highest,
                         endPos
                         };

            return pathOfArc;
        }

        public void Dispose()
        {
            AnimationDoneCallback = null;
        }

        /// <summary>
        /// Clears the offsets that the tweens left on the moving part and the shadow. DespawnBall
        /// calls this before removing the entity.
        /// </summary>
        public void ResetPrefabPosition()
        {
            var obj = (Owner.Renderer as MeshRenderModule).PrefabInstance;
            obj.transform.GetChild(0).gameObject.transform.localPosition = Vector3.zero;
            obj.transform.GetChild(1).gameObject.transform.localPosition = Vector3.zero;
        }
    }
}
