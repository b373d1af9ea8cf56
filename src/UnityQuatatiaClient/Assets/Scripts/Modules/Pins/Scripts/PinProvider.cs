/*
 * Base for scene objects that own pins and route them to the render manager over the message bus.
 * Awake fetches the services, so subclasses that override Init must call the base. ShowPin and
 * HidePin stamp the config with this provider before asking the manager, because the manager keys
 * its state by provider. They publish only when visibility would change.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pins.Scripts
{
    public abstract class PinProvider : MonoBehaviour, IPinProvider
    {
        protected IMessageBus _messageBus;
        protected IInstanceManager _instanceManager;

        public void Awake()
        {
            Init();
        }

        protected virtual void Init()
        {
            _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        }

        public abstract float GetOffsetX();
        public abstract float GetOffsetY();

        public Vector3 GetPinPosition()
        {
            // Unity's overloaded null check makes a destroyed provider report the origin.
            return (this != null) ? transform.position : Vector3.zero;
        }

        public void ShowPin(PinConfig config)
        {
            // Outside the own park, a config without ShowInForeignPark is hidden instead of shown.
            if (!_instanceManager.Current.IsOwn && !config.ShowInForeignPark)
            {
                HidePin(config);
                return;
            }
            config.PinProvider = this;
            if (PinUIRenderManager.Instance.IsPinVisible(config))
            {
                return;
            }

            // The int casts truncate toward zero, so 12.7 becomes 12.
            config.OffsetX = (int)this.GetOffsetX();
            config.OffsetY = (int)this.GetOffsetY();

            _messageBus.Publish(new ShowPinMessage(this, config));
        }

        public virtual void HidePin(PinConfig config)
        {
            config.PinProvider = this;
            if (!PinUIRenderManager.Instance.IsPinVisible(config))
            {
                return;
            }
            _messageBus.Publish(new HidePinMessage(this, config));
        }

        public abstract void PinClicked(PinConfig config);
    }
}
