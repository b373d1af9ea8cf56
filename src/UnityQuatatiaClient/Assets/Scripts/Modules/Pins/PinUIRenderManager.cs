/*
 * Turns pin requests from the message bus into pin objects on two canvas layers and keeps them
 * following their providers. Show requests are recorded per provider in a visible-config set and
 * queued. Update then spawns or reuses pin objects from that queue, at most ten per frame, and
 * LateUpdate repositions every tracked pin. Hiding removes the config from the visible set at once
 * and then bursts, pops out or deactivates the pin object, which is kept for reuse. Provider
 * removal and park switches only queue providers, and their pin objects are destroyed in the next
 * Update.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.EntityHighlighting;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PinUIRenderManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned only at the end of Start. PinProvider calls IsPinVisible through it.
        /// </summary>
        public static PinUIRenderManager Instance;
        public RectTransform RootCanvasRect;
        public Transform NormalSortingPinLayer;
        public Transform HighSortingPinLayer;
        public List<PinTypeGameObjectPair> Prefabs;
        /// <summary>
        /// Providers whose pin objects are destroyed in the next Update. Message handlers fill it.
        /// </summary>
        private List<IPinProvider> _toDelete;
        /// <summary>
        /// Every pin object created for a provider, visible or not. ShowNextPin reuses one object
        /// per base type.
        /// </summary>
        private Dictionary<IPinProvider, HashSet<Pin>> _providers;
        /// <summary>
        /// Configs currently counted as shown, per provider and compared by reference. ShowPin
        /// leaves at most one entry in a set.
        /// </summary>
        private Dictionary<IPinProvider, HashSet<PinConfig>> _visiblePins;
        private IMessageBus _messageBus;
        /// <summary>
        /// Position trackers moved every LateUpdate. An entry leaves when its pin is hidden or
        /// finishes popping out.
        /// </summary>
        private List<MoveToGameObject> _pinUpdateList;
        /// <summary>
        /// Configs waiting to be spawned, oldest first. A config hidden before its turn is dropped
        /// without spawning.
        /// </summary>
        private List<PinConfig> _pinsToShow = new List<PinConfig>();
        private const int PIN_SPAWN_LIMIT_PER_FRAME = 10;

        private void Start()
        {
            this._providers = new Dictionary<IPinProvider, HashSet<Pin>>();
            this._visiblePins = new Dictionary<IPinProvider, HashSet<PinConfig>>();
            this._pinUpdateList = new List<MoveToGameObject>(128);
            this._toDelete = new List<IPinProvider>();

            this._messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            this._messageBus.Subscribe<ShowPinMessage>(OnShowPin);
            this._messageBus.Subscribe<HidePinMessage>(OnHidePin);
            this._messageBus.Subscribe<HideAllPinsMessage>(OnHideAllPins);
            this._messageBus.Subscribe<PinProviderRemovedMessage>(OnPinProviderRemoved);
            this._messageBus.Subscribe<ParkSwitchingMessage>(OnSwitch);

            this._messageBus.Subscribe<ContextMenuOpenedMessage>(OnContextMenuOpened);
            this._messageBus.Subscribe<ContextMenuClosedMessage>(OnContextMenuClosed);

            Instance = this;
        }

        /// <summary>
        /// Queues every provider that has pin sets, so all their pins are destroyed in the next
        /// Update.
        /// </summary>
        private void OnSwitch(ParkSwitchingMessage msg)
        {
            foreach (var t in _visiblePins.Keys)
            {
                _toDelete.Add(t);
            }
        }


        private void Update()
        {
            if (_toDelete.Count > 0)
            {
                foreach (var provider in _toDelete)
                {
                    // A provider queued twice, for example by a switch and by a removal, is
                    // handled once, because the second pass finds no entry.
                    if (_providers.ContainsKey(provider))
                    {
                        foreach (var pin in _providers[provider])
                        {
                            Destroy(pin.gameObject);
                        }
                        _providers.Remove(provider);
                        _visiblePins.Remove(provider);
                    }
                }
                _toDelete.Clear();
            }


            var length1 = _pinsToShow.Count;
            if (length1 > 0)
            {
                // For example, 25 queued configs spawn as 10, 10 and 5 over three frames.
                var spawnRest = length1 <= PIN_SPAWN_LIMIT_PER_FRAME ? length1 : PIN_SPAWN_LIMIT_PER_FRAME;
                for (var index = 0; index < spawnRest; ++index)
                {
                    ShowNextPin();
                }
            }

        }


        /// <summary>
        /// Runs after all Update calls, so pins follow providers that moved this frame.
        /// </summary>
        private void LateUpdate()
        {
            var length = _pinUpdateList.Count;
            for (var index = 0; index < length; ++index)
            {
                var moveWorldCoordinate = _pinUpdateList[index];
                moveWorldCoordinate.UpdatePosition(false);
            }
        }

        /// <summary>
        /// config.PinProvider must be set, because it is the dictionary key and a null key makes
        /// TryGetValue throw. Membership is by reference, so a new config with identical values
        /// counts as not visible.
        /// </summary>
        public bool IsPinVisible(PinConfig config)
        {
            HashSet<PinConfig> visiblePins;
            if (_visiblePins.TryGetValue(config.PinProvider, out visiblePins))
            {
                if (visiblePins.Contains(config))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnShowPin(ShowPinMessage msg)
        {
            // A provider's first request creates both its pin set and its visible set, so the two
            // dictionaries always share keys.
            if (!_providers.ContainsKey(msg.Config.PinProvider))
            {
                _providers[msg.Config.PinProvider] = new HashSet<Pin>();
                _visiblePins[msg.Config.PinProvider] = new HashSet<PinConfig>();
            }

            ShowPin(msg.Config);
        }

        private void ShowPin(PinConfig config)
        {
            // For example, while a depth-2 config is visible, a depth-1 request is dropped, and a
            // depth-2 or depth-3 request replaces it.
            if (IsPinVisible(config) || _visiblePins[config.PinProvider].Any(e => e.Depth > config.Depth))
            {
                // Already added
                return;
            }

            // Iterates over a copy because HidePin removes each config from this same set.
            var itemsToHide = _visiblePins[config.PinProvider].ToArray();
            foreach (var item in itemsToHide)
            {

                HidePin(item);
            }

            _visiblePins[config.PinProvider].Add(config);
            _pinsToShow.Add(config);
        }

        /// <summary>
        /// Returns null when no entry matches.
        /// </summary>
        private GameObject GetPrefabForBaseType(PinBaseType type)
        {
            foreach (var pinTypeGameObjectPair in Prefabs)
            {
                if (pinTypeGameObjectPair.Type == type)
                {
                    return pinTypeGameObjectPair.GameObject;
                }
            }
            return null;
        }

        private void ShowNextPin()
        {
            var config = _pinsToShow[0];

            // The config was hidden between queueing and spawning, so nothing is created.
            if (!IsPinVisible(config))
            {
                _pinsToShow.Remove(config);
                return;
            }

            // Reuses the provider's pin object of the same base type, whatever config it showed
            // before.
            var existingPin = _providers[config.PinProvider].FirstOrDefault(each => each.Config.PinBaseType == config.PinBaseType);

            var parentToSpawnTransform = (config.Sorting == PinSorting.Normal) ? NormalSortingPinLayer : HighSortingPinLayer;

            if (existingPin == null)
            {
                var prefab = GetPrefabForBaseType(config.PinBaseType);

                var spawnedPin = Instantiate(prefab, parentToSpawnTransform, false);
                spawnedPin.transform.localScale = Vector3.one;

                // The Pin sits on a child of the prefab root, and inactive children are searched
                // too. The root carries the tracker and is the object that gets reparented and
                // deactivated.
                existingPin = spawnedPin.GetComponentInChildren<Pin>(true);
                _providers[config.PinProvider].Add(existingPin);
            }
            else
            {
                // Moves the reused pin's root to the layer that matches this config's sorting.
                existingPin.transform.parent.SetParent(parentToSpawnTransform, false);
            }

            // Assigning Config redraws the icon. Init runs later, so subclasses see the new Data.
            existingPin.Config = config;
            existingPin.Clicked = OnPinClicked;

            // Copies the placement settings onto the root's tracker and registers it for
            // LateUpdate.
            var info = existingPin.transform.parent.gameObject.GetComponent<EntityInfoComponent>();
            info.ManualOffsetX = config.OffsetX;
            info.ManualOffsetY = config.OffsetY;
            info.RootCanvasRectTransform = RootCanvasRect;
            info.InfoProvider = config.PinProvider;
            info.ShowOnScreen = config.ShowOnScreen;
            info.DoKeepInBounds = config.ShowOffSceen;
            _pinUpdateList.Add(info);

            // Init reads the config, and the position update places the pin before SetActive shows
            // it.
            existingPin.Init();
            info.Awake();
            info.UpdatePosition(true);

            var appearingEffect = existingPin.gameObject.GetComponent<AppearingEffects>();
            if (appearingEffect != null)
            {
                // Keeps the object after it disappears so ShowNextPin can reuse it.
                // PinTweenComplete handles the cleanup instead.
                appearingEffect.DestroyAfterwards = false;

                
                appearingEffect.DisappearedDelegate = PinTweenComplete;

                
                if (config.LifeTime !=  float.PositiveInfinity)
                {
                    // Pop-in and pop-out each take half the lifetime, capped at one second. A
                    // lifetime of 1.5 gives 0.75, and a lifetime of 5 gives 1.
                    appearingEffect.PopInTime = (config.LifeTime / 2f < 1f) ? config.LifeTime / 2f : 1f;
                    appearingEffect.PopOutTime = (config.LifeTime / 2f < 1f) ? config.LifeTime / 2f : 1f;
                    appearingEffect.AppeareanceTimeLimit = config.LifeTime;
                }
                else
                {
                    // -1 is the limit used for an infinite lifetime.
                    appearingEffect.AppeareanceTimeLimit = -1f;
                }
            }

            existingPin.gameObject.SetActive(true);

            if (appearingEffect != null)
            {
                appearingEffect.PopIn(info.gameObject.activeSelf);
            }

            // Removes by value. The config sits at index 0 here.
            _pinsToShow.Remove(config);
        }

        /// <summary>
        /// Called when the appearing effect finishes disappearing, with the effect on the same
        /// object as the Pin. It deactivates the root, stops tracking it and drops the config from
        /// the visible set.
        /// </summary>
        private void PinTweenComplete(MonoBehaviour mb)
        {
            var pin = mb.gameObject.GetComponent<Pin>();
            pin.transform.parent.gameObject.SetActive(false);
            _pinUpdateList.Remove(pin.gameObject.GetComponentInParent<MoveToGameObject>());
            RemovePinTypeEntry(pin.Config);
        }

        private void OnHidePin(HidePinMessage msg)
        {
            HidePin(msg.Config);
        }

        /// <summary>
        /// Matches pins by their PinType string, not by config reference, so any config of the same
        /// type hides the pin. Only the given config instance is removed from the visible set at
        /// the end.
        /// </summary>
        private void HidePin(PinConfig config)
        {
            if (!_providers.ContainsKey(config.PinProvider))
            {
                return;
            }

            foreach (var each in _providers[config.PinProvider])
            {
                if (each.Config.PinType != config.PinType)
                {
                    continue;
                }

                // Skips pins that are already inactive, such as ones waiting to be reused.
                if (each == null || each.gameObject.activeSelf == false)
                {
                    continue;
                }

                var effect = each.GetComponent<AppearingEffects>();
                // Non-burst pins with an effect pop out, and PinTweenComplete deactivates them
                // later. Burst pins publish a particle effect named after PinEffectColor at their
                // position and vanish at once. Any other pin is simply deactivated.
                if (each.gameObject.activeInHierarchy && effect != null && !config.IsBurstPin)
                {
                    if (!effect.IsClosing())
                    {
                        effect.PopOut(false);
                    }
                }
                else if (each.gameObject.activeInHierarchy && config.IsBurstPin)
                {
                    var visualEffect = new ParticleVisualEffect(each.transform.position, Vector3.zero, "PinBurstEffect_" + config.PinEffectColor);
                    _messageBus.Publish(new EffectMessage(this, visualEffect));
                    each.gameObject.SetActive(false);
                    _pinUpdateList.Remove(each.gameObject.GetComponentInParent<MoveToGameObject>());
                }
                else
                {
                    each.gameObject.SetActive(false);
                    _pinUpdateList.Remove(each.gameObject.GetComponentInParent<MoveToGameObject>());
                }
            }
            RemovePinTypeEntry(config);
        }

        private void RemovePinTypeEntry(PinConfig config)
        {
            if (IsPinVisible(config))
            {
                _visiblePins[config.PinProvider].Remove(config);
            }
        }

        /// <summary>
        /// Finds the provider that owns the clicked pin by scanning every set. It notifies that
        /// provider, publishes the pin type on the bus, and hides the pin when RemoveOnClick is
        /// set. Returns false for a pin that no provider holds.
        /// </summary>
        private bool OnPinClicked(Pin pin)
        {
            foreach (var each in _providers)
            {
                foreach (var eachPin in each.Value)
                {
                    if (eachPin == pin)
                    {
                        each.Key.PinClicked(pin.Config);
                        _messageBus.Publish(new PinClickedMessage(this, pin.PinType));
                        if (pin.RemoveOnClick)
                        {
                            HidePin(pin.Config);
                        }

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Destruction waits until Update. Providers the manager doesn't know are ignored.
        /// </summary>
        private void OnPinProviderRemoved(PinProviderRemovedMessage msg)
        {
            if (_providers.ContainsKey(msg.Provider))
            {
                _toDelete.Add(msg.Provider);
            }
        }

        private void OnHideAllPins(HideAllPinsMessage msg)
        {
            HideAllPins(msg.Provider);
        }

        /// <summary>
        /// Pins with an effect pop out unless they are already closing, and the others deactivate
        /// at once. The visible set is cleared here, so the later PinTweenComplete calls find
        /// nothing to remove.
        /// </summary>
        private void HideAllPins(IPinProvider provider)
        {
            if (!_providers.ContainsKey(provider))
            {
                return;
            }

            foreach (var each in _providers[provider])
            {
                if (each.gameObject.activeInHierarchy)
                {
                    var effect = each.GetComponent<AppearingEffects>();
                    if (effect != null)
                    {
                        if (!effect.IsClosing())
                        {
                            effect.PopOut(false);
                        }
                    }
                    else
                    {
                        each.gameObject.SetActive(false);
                        _pinUpdateList.Remove(each.gameObject.GetComponentInParent<MoveToGameObject>());
                    }
                }
            }

            _visiblePins[provider].Clear();
        }

        private void OnContextMenuClosed(ContextMenuClosedMessage obj)
        {
            NormalSortingPinLayer.gameObject.SetActive(true);
            HighSortingPinLayer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Both pin layers are hidden while a context menu is open and shown again when it closes.
        /// </summary>
        private void OnContextMenuOpened(ContextMenuOpenedMessage obj)
        {
            NormalSortingPinLayer.gameObject.SetActive(false);
            HighSortingPinLayer.gameObject.SetActive(false);
        }
    }
}
