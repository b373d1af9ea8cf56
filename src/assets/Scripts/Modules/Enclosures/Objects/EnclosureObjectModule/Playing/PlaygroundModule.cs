/*
 * Implements the playground toy as a chargeable enclosure object for the Play need. It supports
 * that need only when the enclosure's first animal names this toy as its play toy. Clicking the
 * need pin shows a confirmation popup. Confirming runs a ChargeEnclosureObjectRequest at the
 * template's charge price, and the repair sound and smoke effect play only if the payment
 * succeeds. The info menu reuses the feeding trough's context menu.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Cleaning;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Playing
{
    public class PlaygroundModule : EnclosureObjectChargeModule
    {
        public PlaygroundModule(EnclosureObjectDataProvider dataProvider, IMessageBus bus, PinModule pinModule) : base(dataProvider, bus, NeedType.Play, pinModule)
        {
        }

        public override Type ContextMenu
        {
            get
            {
                return typeof(GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding.FeedingTroughContextMenu);
            }
        }

        public override bool SupportsNeed(NeedType need)
        {
            // The base check must pass first. After that, the toy must match the animal.
            if (!base.SupportsNeed(need)) {
                return false;
            }
            var container = _dataProvider.EnclosureEntity.GetModule<EnclosureContainerModule>();
            // An enclosure with no animals never supports the need.
            if (!container.ContainsAnimals) {
                return false;
            }

            var animal = container.GetContainedModules<AnimalDataProvider>().First();

            // First throws if the first animal has no Play need. Otherwise the result is true only
            // when that need's toy identifier equals this object's template id.
            return animal.Template.Needs.First(n => n.NeedType == NeedType.Play).ToyIdentifier == _dataProvider.Template.Id;
        }

        protected override void OnNeedPinClicked()
        {
            var request = new ChargeEnclosureObjectRequest(_dataProvider.Template.ChargePrice, this);

            request.ShowConfirmationPopup(
                Loca.Get("refill_playground_title"),
                Loca.Get("refill_playground_content"),
                delegate (GalsaNia.Quatatia.Modules.Notifications.INotification n)
                {
                    // Runs inside the confirm callback, so nothing is charged if the popup is
                    // dismissed another way.
                    if (ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(request))
                        PlayEffect();
                },
                "icon_currency_default",
                null,
                "alert_button_yes");
        }

        internal override GalsaNia.Quatatia.Modules.Pins.PinConfig CreateNeedPinConfig()
        {
            var config = new PinConfig("animal_playing", GalsaNia.Quatatia.Modules.Pins.PinBaseType.StandardPin, Single.PositiveInfinity);
            // Unlike the feeding trough pin, this pin does not set ClickOnPress.
            config.IconName = "icon_wrench";
            config.Depth = 0;
            return config;
        }

        public override void ReCharge()
        {
            // A recharge always resets the XP factor to 1.
            SetCharges((int)Const.Get("enclosure_object_charge_gain"));
            SetXpFactor(1);
        }

        private void PlayEffect()
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("repair_toy", null);
            var effect = new ParticleVisualEffect(Owner.Spatial.Cell.CenterWorldPos(), Vector3.zero, "RepairSmoke", null);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));
        }
    }
}
