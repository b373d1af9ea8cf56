/*
 * Charge module for cleaning places, bound to the Care need. It shows a "dirty" visual state while
 * its charges are empty and raises OnStateChanged on every charge change so visuals re-query it.
 * Clicking its need pin opens a confirmation popup for a paid refill, and a successful payment
 * plays a sound and a water particle effect. Its context menu type is the feeding trough's.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using System;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Cleaning
{
    public class CleaningPlaceModule : EnclosureObjectChargeModule, IVisualStateProvider
    {
        #region IVisualStateProvider

        public event VisualStateChangedEvent OnStateChanged;

        /// <summary>
        /// True only for the state name "dirty", with zero charges, while the entity is not being
        /// placed; any other state name returns false.
        /// </summary>
        public bool HasVisualState(string state)
        {
            return _dataProvider.Data.Charges == 0 && Owner.CurrentState != GameEntityState.Placing && state == "dirty";
        }

        #endregion

        public CleaningPlaceModule(EnclosureObjectDataProvider dataProvider, IMessageBus bus, PinModule pinModule) : base(dataProvider, bus, NeedType.Care, pinModule)
        {
        }

        public override System.Type ContextMenu
        {
            get { return typeof (FeedingTroughContextMenu); }
        }

        /// <summary>
        /// Refills to the configured charge gain and resets the XP factor to 1.
        /// </summary>
        public override void ReCharge()
        {
            SetCharges((int)Const.Get("enclosure_object_charge_gain"));
            SetXpFactor(1);
        }

        protected override void OnChargesChanged()
        {
            // The base handling runs first, and then listeners re-query HasVisualState, so the
            // dirty look follows the new charge count.
            base.OnChargesChanged();

            if (OnStateChanged != null)
            {
                OnStateChanged();
            }
        }

        protected override void OnNeedPinClicked()
        {
            ChargeEnclosureObjectRequest request = new ChargeEnclosureObjectRequest(_dataProvider.Template.ChargePrice, this);
            // The request is executed only from the confirmation callback, whose argument is
            // ignored. The effect plays only when ExecuteRequest returns true.
            request.ShowConfirmationPopup(Loca.Get("refill_cleaning_place_title"), Loca.Get("refill_cleaning_place_text"), _ =>
            {
                if (ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(request))
                {
                    PlayEffect();
                }
            });
        }

        /// <summary>
        /// Describes the standard pin shown when the need is unmet: "animal_cleaning" with a garden
        /// hose icon at depth 0.
        /// </summary>
        internal override PinConfig CreateNeedPinConfig()
        {
            PinConfig config = new PinConfig("animal_cleaning", PinBaseType.StandardPin);
            config.IconName = "icon_garden_hose";
            config.Depth = 0;
            return config;
        }

        private void PlayEffect()
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("watering_can");
            ParticleVisualEffect effect = new ParticleVisualEffect(Owner.Spatial.Cell.CenterWorldPos(), Vector3.zero, "CleanWaterObjectEffect");
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));
        }
    }
}
