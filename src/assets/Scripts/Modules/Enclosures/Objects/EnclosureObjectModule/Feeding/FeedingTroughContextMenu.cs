/*
 * Drives the info menu for a charged trough: name, icon, XP bonus, remaining charges and the time
 * until the food runs out. Init reads the trough's data provider and product. It takes the food
 * need from the first animal in the enclosure and then starts a one-second coroutine timer that
 * calls RefreshTime on every tick. DeInit stops that timer. The estimate adds the time left on the
 * enclosure's current food need to one full need duration for each charge after the current one.
 */
using System.Collections;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding
{
    public class FeedingTroughContextMenu : ContextMenuBase
    {
        public Text Name;

        public Image Icon;

        public Text XpInfo;

        public Text ChargeInfo;

        public Text FillInfo;

        public GameObject FillInfoContainer;

        /// <summary>
        /// Set in Init. RefreshTime reads it on every tick, so Init must run before the timer
        /// starts.
        /// </summary>
        protected EnclosureObjectDataProvider _dataProvider;

        /// <summary>
        /// The food need of the first animal in the enclosure. It stays null when the enclosure has
        /// no animals, and then the estimate covers only the current need time.
        /// </summary>
        private VOAnimalNeed _foodNeed;

        private float _timerInterval;
        
        protected void StartTimer(float seconds) {
            _timerInterval = seconds;
            // Started by name so that StopCoroutine with the same string can stop it again.
            StartCoroutine("TimerEvent");
        }

        protected void StopTimer() {
            StopCoroutine("TimerEvent");
        }

        protected virtual void OnTimerTick() {
            RefreshTime();
        }

        private IEnumerator TimerEvent() {
            // Loops until StopTimer is called from DeInit, calling OnTimerTick once every
            // _timerInterval seconds.
            while (true) {
                yield return new WaitForSeconds(_timerInterval);
                OnTimerTick();
            }
        }
        
        public override void Init()
        {
            base.Init();
            _dataProvider = _entity.GetModule<EnclosureObjectDataProvider>();
            var constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
            var product = constructionManager.GetPlanForObject(_dataProvider.Template.Id).ProductTemplate;
            Name.text = ProductUtils.GetTranslation(product.Id);
            Icon.sprite = ProductUtils.GetProductImageSprite(product);
            // The trough's XpFactor is passed into the localized text as the "bonus" parameter.
            XpInfo.text = Loca.Get("feeding_trough_xp_info", "bonus", _dataProvider.Data.XpFactor.ToString());
            // The fill estimate is only set up when a FillInfo text is assigned.
            if(FillInfo)
            {
                //Refill time                
                var animalBin = _dataProvider.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
                var firstAnimal = animalBin.FirstOrDefault();
                if(firstAnimal != null)
                {
                    _foodNeed = firstAnimal.GetModule<AnimalDataProvider>().Template.Needs.FirstOrDefault(each => each.NeedType == NeedType.Food);                    
                }
                RefreshTime();
            }
            //Charge time
            ChargeInfo.text = Loca.Get("feeding_trough_charge_info", "charges", _dataProvider.Data.Charges.ToString());
            StartTimer(1f);
        }

        private void RefreshTime()
        {
            // With no charges left, the fill container is hidden and no time is computed.
            FillInfoContainer.gameObject.SetActive(_dataProvider.Data.Charges > 0);
            if (_dataProvider.Data.Charges <= 0) {
                return;
            }

            long needRemainingTime = 0;
            // When FoodTime is null, the current need counts as zero seconds remaining.
            if(_dataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>().Data.FoodTime != null)
            {
                needRemainingTime = _dataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>().Data.FoodTime.GetRemainingSeconds();
            }

            var oneRefill = 0L;
            if(_foodNeed != null){
                // The current charge is already covered by the remaining need time, so only the
                // charges after it add a full duration. For example, 3 charges, a 1200-second
                // remainder and a Duration of 3600 give 1200 + 3600 × 2 = 8400.
                if(_dataProvider.Data.Charges > 1)
                {
                    oneRefill += _foodNeed.Duration * (_dataProvider.Data.Charges - 1);
                }
            }

            FillInfo.text = DateUtils.timeSpanString(needRemainingTime + oneRefill);
        }

        protected override void DeInit()
        {
            base.DeInit();
            StopTimer();
        }

        public void OnHelpClicked()
        {
            // Opens the feeding tip window as an overlay through a Navigate message on the bus.
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish<Navigate>(new Navigate(this, typeof(TipWindow), NavigateAction.Show, WindowMode.ShowOverlay, new TipWindowAction("tip_feeding_animals"), true, true, true, null, null));
        }
    }
}
