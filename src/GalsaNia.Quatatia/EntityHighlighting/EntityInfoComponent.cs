/*
 * Places a screen element at the world position reported by an assigned pin provider, sized by the
 * camera zoom clamped into the MinScale to MaxScale range, through the Scale and GetWorldPosition
 * overrides of MoveToGameObject.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Pins;

namespace GalsaNia.Quatatia.EntityHighlighting
{

    public class EntityInfoComponent : MoveToGameObject
    {
        private IPinProvider _infoProvider;

        public bool ShowOnScreen = true;
        [Header("Scaling")]
        public bool Scalable = true;
        public float MinScale = 0.6f;
        public float MaxScale = 0.7f;

        public IPinProvider InfoProvider
        {
            get { return _infoProvider; }
            set { _infoProvider = value; }
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // Set after base.OnAwake, so these values win over anything the base setup assigns.
            this._doScale = true;
            this._disableIfInvisble = true;
        }

        protected override float Scale
        {
            get
            {
                if (Scalable)
                {
                    float zoom = _camera.Zoom;
                    // Clamps zoom into [MinScale, MaxScale]: zoom 0.5 gives 0.6, 0.65 stays 0.65,
                    // 0.9 gives 0.7.
                    return zoom < MinScale ? MinScale : (zoom < MaxScale ? zoom : MaxScale);
                }
                else
                {
                    return MaxScale;
                }
            }
        }

        protected override Vector3 GetWorldPosition()
        {
            // Without a provider the element goes to the world origin instead of throwing.
            if (_infoProvider == null)
                return Vector3.zero;

            return _infoProvider.GetPinPosition();
        }
    }
}
