/*
 * Scene component that keeps one ExtensionPoint for each extension the user does not own, driven
 * by bus messages. Points are spawned when a park arrives on the main instance, and cleared and
 * respawned when the park switches. They are cleared on application de-initialization. When an
 * extension is bought, its point is removed with effects and the others are refreshed. The enabled
 * state is forwarded to every point.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Extension.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using UnityEngine;
using Assets.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Extension.Scripts
{

    public class ExtensionPointSpawner : MonoBehaviour
    {
        public GameObject ExtensionPointPrefab;

        private IExtensionManager     _extensionManager;
        private List<ExtensionPoint> _extensionPoints;

        /// <summary>
        /// Subscriptions and the manager lookup happen in Awake, so messages after that are
        /// handled.
        /// </summary>
        private void Awake()
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Subscribe<ParkMessage>(OnParkReceived);
            bus.Subscribe<ParkExtendedMessage>(this.OnParkExtended);
            bus.Subscribe<DeInitializeApplicationMessage>(OnDeInit);
            bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
            bus.Subscribe<ParkExtensionsEnabledChangedMessage>(OnExtensionsEnabledChanged);

            _extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();

            this._extensionPoints = new List<ExtensionPoint>();
        }

        private void OnExtensionsEnabledChanged(ParkExtensionsEnabledChangedMessage obj)
        {
            for (int i = 0; i < _extensionPoints.Count; i++)
            {
                _extensionPoints[i].EnabledChanged(obj.Enabled);
            }
        }

        private void OnParkSwitched(ParkSwitchedMessage obj)
        {
            this.ClearExtensions();
            this.SpawnPoints();
        }

        private void OnDeInit(DeInitializeApplicationMessage msg)
        {
            // Clears the points so their pooled stones are returned before the scene goes away.
            this.ClearExtensions();
        }

        void ClearExtensions()
        {
            foreach (ExtensionPoint pin in _extensionPoints)
            {
                // Stones are returned to the pool before the point's GameObject is destroyed.
                pin.RemoveBorderGOs();
                GameObject.Destroy(pin.gameObject);
            }

            _extensionPoints.Clear();
        }

        private void OnParkReceived(ParkMessage msg)
        {
            // Parks received on a non-main instance do not spawn points.
            if (ServiceLocator.Instance.GetService<IInstanceManager>().IsMain)
            {
                this.SpawnPoints();
            }
        }

        /// <summary>
        /// Does not clear first, so callers must ensure no points already exist for these
        /// extensions.
        /// </summary>
        private void SpawnPoints()
        {
            foreach (var extension in _extensionManager.GetExtensions())
            {
                if (!_extensionManager.HasUserExtension(extension.id))
                {
                    GameObject pin = GameObject.Instantiate(this.ExtensionPointPrefab, this.transform);
                    // Centres the point over the extension with CellZ as height. CellX 10, Width
                    // 6, CellY 20, Height 8, CellZ 2 gives (13, 2, 24).
                    pin.transform.position = new Vector3(extension.CellX + (extension.Width / 2f), extension.CellZ,
                        extension.CellY + (extension.Height / 2f));
                    ExtensionPoint ps = pin.GetComponent<ExtensionPoint>();
                    ps.Extension = extension;
                    ps.UpdateLockedState();
                    _extensionPoints.Add(ps);
                }
            }
        }

        /// <summary>
        /// Stones of the bought extension are removed with effects, and every other point gets
        /// UpdateLockedState.
        /// </summary>
        private void OnParkExtended(ParkExtendedMessage msg)
        {
            ExtensionPoint extPoint = null;
            foreach (ExtensionPoint point in this._extensionPoints)
            {
                if (point.Extension.id == msg.ExtensionId)
                {
                    extPoint = point;
                    extPoint.RemoveBorderGOs(true);
                }
                else
                {
                    point.UpdateLockedState();
                }
            }

            if (extPoint != null)
            {
                // Removal happens after the loop because the list cannot change while foreach runs
                // over it.
                _extensionPoints.Remove(extPoint);
                // Get anim to play
                Vector3           ePos = extPoint.transform.position;
                // A firework plays at the point's position before its GameObject is destroyed.
                ParticleVisualEffect  ve   = new ParticleVisualEffect(ePos, Vector3.zero, "3DFirework");
                EffectMessage emsg = new EffectMessage(this, ve);
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(emsg);
                GameObject.Destroy(extPoint.gameObject);
            }
        }
    }
}
