/*
 * Runs the context menu for refilling an empty feeding trough with free, normal or premium food.
 * Init finds the enclosure's first animal, prices the normal and premium options from that
 * animal's food need, places the menu at the average of the trough's occupied cells and shows a
 * hint. DeInit hides that hint again. Charge maps the chosen food name to one of the three prices,
 * sends a ChargeFeedingTroughRequest and closes the menu.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding
{
    public class RefillFeedingTroughContextMenu : ContextMenuBase
    {
        public PriceDisplayConfig NormalPrice;

        public PriceDisplayConfig PremiumPrice;

        public UnityEngine.Animator Animator;

        private VOPrice _freePrice;

        private VOPrice _normalPrice;

        private VOPrice _premiumPrice;

        private string _animalId;

        /// <summary>
        /// The same key identifies the hint shown in Init and the hint hidden in DeInit, and it is
        /// also the localization key for the hint text.
        /// </summary>
        private const string HINT_TYPE = "hint_refill_feeding_trough";
        
        public override void Init()
        {
            base.Init();
            Animator.SetBool("IsOpen", true);
            var animal = _entity.GetModule<IEnclosureObjectModule>().EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().FirstOrDefault();
            // Prices and the animal id are only set when the enclosure holds an animal.
            if (animal != null) {
                var animalModule = animal.GetModule<AnimalDataProvider>();
                var need = animalModule.Template.Needs.FirstOrDefault(n => n.NeedType == NeedType.Food);
                InitPrices(need);
                _animalId = animalModule.Template.Id;
            }
            var wp = new Vector3();
            foreach (var cell in _entity.Spatial.OccupiedCells) {
                // Each cell adds its X/Y centre as the world X/Z and half its Z as the world
                // height. The sum is then divided by the cell count to give the average.
                wp += new Vector3(cell.X + 0.5f, cell.Z / 2, cell.Y + 0.5f);
            }
            wp = wp / _entity.Spatial.OccupiedCells.Count();
            WorldPosition = wp;

            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Publish(new ShowHintMessage(this, new HintConfig(HINT_TYPE, Loca.Get(HINT_TYPE))));
        }

        protected override void DeInit()
        {
            base.DeInit();
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Publish(new HideHintMessage(this, HINT_TYPE));
        }

        private void InitPrices(VOAnimalNeed need)
        {
            // Free food costs zero in the default currency.
            _freePrice = new VOPrice(0, Currency.Default);

            uint normalCharge = (uint)Const.Get("feeding_trough_charge_gain_" + FoodType.Normal.ToString().ToLower());
            // The normal price is the need's base price times the normal charge gain. For example,
            // a base price of 50 with a gain of 3 gives 150.
            _normalPrice = new VOPrice((uint)need.BasePrice * normalCharge, Currency.Default);
            NormalPrice.Price = _normalPrice;

            uint premCharge = (uint)Const.Get("feeding_trough_charge_gain_" + FoodType.Premium.ToString().ToLower());
            // The premium price is the base price divided by 250, rounded up, then multiplied by
            // the premium charge gain. For example, 600 / 250 = 2.4 rounds up to 3, and with a
            // gain of 2 the price is 6.
            _premiumPrice = new VOPrice((uint)Math.Ceiling(need.BasePrice / 250f) * premCharge, Currency.Premium);
            PremiumPrice.Price = _premiumPrice;
        }

        public void Charge(string foodType)
        {
            // Parsing ignores case. Names that are not FoodType members make Enum.Parse throw.
            var foodTypeEnum = (FoodType)Enum.Parse(typeof(FoodType), foodType, true);
            IBasePrice price = null;
            switch (foodTypeEnum) {
                case FoodType.Free:
                    price = _freePrice;
                    break;
                case FoodType.Normal:
                    price = _normalPrice;
                    break;
                // Any food type other than Free or Normal is billed at the premium price.
                default:
                    price = _premiumPrice;
                    break;
            }

            var request = new ChargeFeedingTroughRequest(price, _entity.GetModule<FeedingTroughModule>(), foodTypeEnum, _animalId);
            ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(request);
            Close();
        }
    }
}
