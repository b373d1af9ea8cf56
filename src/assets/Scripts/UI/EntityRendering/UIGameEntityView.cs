/*
 * Shows a GameEntity built by UIGameEntityRenderer in a RawImage by aiming a cloned preview camera
 * at it and displaying that camera's target texture. Assigning GameEntity first destroys the
 * previous GameObject and disposes the previous entity. It then moves the new entity's GameObject
 * onto the UI3D layer, with the first child Canvas moved back to Default. Finally it clones the
 * camera on first use and positions it. Disabling destroys both the camera and the current entity,
 * so the view owns any entity assigned to it.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Scripts.UI.EntityRendering;

namespace GalsaNia.Scripts.UI
{
    [RequireComponent(typeof(RawImage))]
    public class UIGameEntityView : MonoBehaviour
    {
        public GameObject CameraPrefab;
        
        private Camera _camera = null;
        private GameObject _gameObject = null;
        private GameEntity _gameEntity;

        private Vector3 OffsetLookAt = new Vector3(0, 0.0f, 0);
        /// <summary>
        /// Default framing puts the camera 0.6 up and 2 back from the look-at point.
        /// </summary>
        private Vector3 OffsetCamera = new Vector3(0, 0.6f, 2);

        public GameEntity GameEntity
        {
            set
            {
                // Re-assigning the same entity does nothing. Assigning null only clears the view.
                if (_gameEntity != value)
                {
                    DisposeOld();

                    _gameEntity = value;
                    if (_gameEntity == null)
                    {
                        return;
                    }
                    // Requires the renderer to be a MeshRenderModule with PrefabInstance set, as
                    // both UIGameEntityRenderer factories leave it.
                    _gameObject = (_gameEntity.Renderer as MeshRenderModule).PrefabInstance;

                    _gameObject.SetLayerOnAll(LayerMask.NameToLayer("UI3D"));

                    // Only the first Canvas found is reset to Default.
                    var canvas = _gameObject.GetComponentInChildren<Canvas>();
                    if (canvas != null)
                    {
                        canvas.gameObject.SetLayerOnAll(LayerMask.NameToLayer("Default"));
                    }

                    UpdateCamAndTexture();
                }
            }
            get
            {
                return _gameEntity;
            }
        }

        void UpdateCamAndTexture()
        {
            if (_camera == null)
            {
                // Cloned once at the model's position and reused for later entities. The texture
                // comes from CameraPrefab's targetTexture, since nothing here creates one.
                _camera = EntityCloner.Clone("PreviewCam", this.CameraPrefab.GetComponent<Camera>(), _gameObject.transform.position, Quaternion.identity);
            }

            UpdateTexture();
            UpdateCamera();
        }

        void UpdateTexture()
        {
            if (_camera != null)
            {
                GetComponent<RawImage>().texture = _camera.targetTexture;
            }
        }

        void UpdateCamera()
        {
            if (_gameObject != null && _camera != null)
            {
                // A UIGameEntityCameraSettings on the model overrides framing: its Position is
                // added to the root position and its Rotation is applied as Euler angles.
                UIGameEntityCameraSettings blendshapeSettings = _gameObject.GetComponentInChildren<UIGameEntityCameraSettings>();
                if (blendshapeSettings != null)
                {
                    _camera.transform.position = _gameObject.transform.position + blendshapeSettings.Position;
                    _camera.transform.localRotation = Quaternion.Euler(blendshapeSettings.Rotation.x, blendshapeSettings.Rotation.y, blendshapeSettings.Rotation.z);
                }
                else
                {
                    var boxCollider = _gameObject.GetComponent<BoxCollider>();
                    Vector3 offset;
                    Vector3 lookAt = _gameObject.transform.position;
                    if (boxCollider != null)
                    {
                        Vector3 up = _gameObject.transform.up;
                        var bordersY = boxCollider.bounds.size.y;
                        // With a BoxCollider 2 units tall on an unrotated root at the origin,
                        // offset is (0, 1.4, 0). The camera then looks at (0, 1.4, 0) from (0,
                        // 2.0, 2).
                        offset = up * bordersY * 0.7f + OffsetLookAt;
                    }
                    else
                    {
                        offset = OffsetLookAt;
                    }
                    lookAt += offset;

                    var position = lookAt + OffsetCamera;
                    // Position and LookAt are rewritten only when the computed position differs
                    // from the current one.
                    if (_camera.transform.position != position)
                    {
                        _camera.transform.position = position;
                        _camera.transform.LookAt(lookAt);
                    }
                }
                // Clears the first child's local rotation, so the root needs at least one child.
                _gameObject.transform.GetChild(0).localRotation = Quaternion.identity;
            }
        }

        private void OnDisable()
        {
            if (_camera != null)
            {
                // Destroying the camera here means the next assignment after re-enabling clones a
                // new one.
                Destroy(_camera.gameObject);
                _camera = null;
            }
            DisposeOld();
        }

        void DisposeOld()
        {
            // The GameObject is destroyed before the entity is disposed. Both fields are nulled,
            // so a second call does nothing.
            if (_gameObject != null)
            {
                Destroy(_gameObject);
                _gameObject = null;
            }
            if (_gameEntity != null)
            {
                _gameEntity.Dispose();
                _gameEntity = null;
            }
        }
    }
}
