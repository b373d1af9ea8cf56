/*
 * Scene component for one extension the user does not own yet. It draws pooled border stones
 * around the extension's cell rectangle and starts the purchase flow when clicked. Assigning
 * Extension rebuilds the borders. A click passes the local checks (switch enabled, user level,
 * owned prerequisites) and then asks the extension manager to show its buy popup, where
 * availability is checked again. RemoveBorderGOs returns the stones to the pool and, on final
 * removal, plays an effect at each stone.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Extension.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Extension.Scripts
{
    public class ExtensionPoint : MonoBehaviour, IClickableSceneObject
    {
        public IParkExtension Extension
        {
            get => _extension;

            // Setting the extension returns any existing stones and lays out new ones, so the
            // value must already hold valid cell data.
            set
            {
                _extension = value;
                UpdateCollider();
                UpdateBorders();
            }
        }
        
        public void EnabledChanged(bool enabled)
        {
            if (enabled)
            {
            }
        }

        public void UpdateLockedState()
        {
        }

        public void RemoveBorderGOs(bool isFinalRemove = false)
        {
            var gameObjectPool = ServiceLocator.Instance.GetService<IGameObjectPool>();
            // Each stone is handed back to the pool. On final removal an effect is also published
            // at the spot where that stone stood.
            foreach (GameObject go in _borderGOs)
            {
                gameObjectPool.ReturnPrefabInstanceToPool(go);
                if (isFinalRemove)
                {
                    Vector3           ePos   = go.transform.position;
                    ParticleVisualEffect  ve    = new ParticleVisualEffect(ePos, Vector3.zero, "extension_point_remove_effect");
                    EffectMessage emsg = new EffectMessage(this, ve);
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(emsg);
                }
            }

            // The list is emptied so a later rebuild or removal does not return the same instances
            // twice.
            _borderGOs.Clear();
        }


        #region Touch

        public void OnClicked()
        {
            ExtendPark();
        }


        public void OnPointerEnter()
        {
        }

        public void OnPointerExit()
        {
        }

        #endregion

        /// <summary>
        /// Returns without any message when MayUnlock fails.
        /// </summary>
        public void ExtendPark()
        {
            if (!MayUnlock())
            {
                return;
            }

            ServiceLocator.Instance.GetService<IExtensionManager>().ShowParkExtensionPopup(Extension);
        }

        private void UpdateCollider()
        {
        }

        /// <summary>
        /// Places stones every 2 cells along the edges, using CellY as world z. For CellX 10, Width
        /// 6, CellY 20, Height 8, the front and back rows go at x 10, 12 and 14 on z 20 and 27. The
        /// side columns go at z 21, 23 and 25 on x 10 and 15.
        /// </summary>
        private void UpdateBorders()
        {
            var gameObjectPool = ServiceLocator.Instance.GetService<IGameObjectPool>();
            // Stones from an earlier layout are returned first so they are not leaked.
            RemoveBorderGOs();
            // borders in X direction
            for (int x = Extension.CellX; x < Extension.CellX + Extension.Width; x += 2)
            {
                GameObject frontGO = gameObjectPool
                    .GetPrefabInstance(BorderStonePrefab);
                frontGO.transform.position = new Vector3(x, 0, Extension.CellY);

                GameObject backGO = gameObjectPool
                    .GetPrefabInstance(BorderStonePrefab);
                backGO.transform.position = new Vector3(x, 0, Extension.CellY + Extension.Height - 1);

                _borderGOs.Add(frontGO);
                _borderGOs.Add(backGO);
            }

            // The side loop skips the first and last rows, which the front and back rows already
            // cover.
            for (int z = Extension.CellY + 1; z < Extension.CellY + Extension.Height - 1; z += 2)
            {
                GameObject leftGO = gameObjectPool
                    .GetPrefabInstance(BorderStonePrefab);
                leftGO.transform.position = new Vector3(Extension.CellX, 0, z);

                GameObject rightGO = gameObjectPool
                    .GetPrefabInstance(BorderStonePrefab);
                rightGO.transform.position = new Vector3(Extension.CellX + Extension.Width - 1, 0, z);

                _borderGOs.Add(leftGO);
                _borderGOs.Add(rightGO);
            }
        }

        private bool MayUnlock()
        {
            // Disabled means no popup and no message.
            if (!ServiceLocator.Instance.GetService<IExtensionManager>().Enabled)
            {
                return false;
            }

            // When the user's level is below the extension's level, a text message names the
            // required level and unlocking is refused.
            if (ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level < Extension.Level)
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowTextMessage(this, Loca.Get("extension_locked_level_content", "level", Extension.Level + ""),
                    Loca.Get("extension_locked_level_title"), string.Empty));
                return false;
            }

            bool prerequisitesFullfilled = true;
            // All prerequisites must be owned; the loop stops at the first missing one.
            foreach (var extensionReq in Extension.PrevExtensions)
            {
                if (!ServiceLocator.Instance.GetService<IExtensionManager>()
                    .HasUserExtension(extensionReq))
                {
                    prerequisitesFullfilled = false;
                    break;
                }
            }

            return prerequisitesFullfilled;
        }

        protected readonly PinConfig _extensionConfig =
            new PinConfig("extendPark", PinBaseType.StandardPin, float.PositiveInfinity)
                {IconName = "icon_sunstone"};

        public GameObject Collider;

        public GameObject BorderStonePrefab;

        private IParkExtension _extension;

        /// <summary>
        /// Tracks pooled stones so they can be handed back on rebuild or removal.
        /// </summary>
        private List<GameObject> _borderGOs = new List<GameObject>();
    }
}
