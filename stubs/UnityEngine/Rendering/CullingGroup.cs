// Part of the Unity engine stand-in: CullingGroup: spheres are registered; as nothing is rendered,
// every sphere counts as visible and no state change is raised.
using System;

namespace UnityEngine
{
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] _spheres = new BoundingSphere[0];
        private int _count;

        public Camera targetCamera { get; set; }

        public StateChanged onStateChanged { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            _spheres = array;
        }

        public void SetBoundingSphereCount(int count)
        {
            _count = Math.Min(count, _spheres.Length);
        }

        public bool IsVisible(int index)
        {
            // Visibility depends only on the index: targetCamera is stored but never read, where
            // Unity tests each sphere against that camera's view.
            return index >= 0 && index < _count;
        }

        public void Dispose()
        {
            _spheres = new BoundingSphere[0];
            _count = 0;
            onStateChanged = null;
        }
    }

    public struct CullingGroupEvent
    {
        public int index { get; internal set; }

        public bool isVisible { get; internal set; }

        public bool wasVisible { get; internal set; }

        public bool hasBecomeVisible
        {
            get { return isVisible && !wasVisible; }
        }

        public bool hasBecomeInvisible
        {
            get { return !isVisible && wasVisible; }
        }
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad)
        {
            position = pos;
            radius = rad;
        }
    }
}
