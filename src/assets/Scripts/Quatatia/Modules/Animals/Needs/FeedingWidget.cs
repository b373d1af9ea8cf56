/*
 * Drives the feeding panel of the animal widget. A ToggleFeedingUIMessage opens or closes it for
 * an enclosure and prices the three buckets (free, normal, premium) from the first animal's food
 * need and the animal count, with trough refills scaled by configured gains. FeedingStarted
 * narrows the panel to the chosen bucket. Each AnimalFeededMessage plays a sound and XP effects
 * and advances the need progress. The active bucket decides the XP per animal. The fast-forward
 * button buys accelerated feeding through a confirmed payment request.
 */
using System.Collections;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using UnityEngine;
using System;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using System.Linq;
using GalsaNia.Quatatia.Modules.Animals.Needs.Food;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
    public class FeedingWidget : AnimalWidget
    {
        public Transform Hide;
        public FeedingBucket ButtonFree;
        public FeedingBucket ButtonNormal;
        public FeedingBucket ButtonPremium;

        public Animator Animator;

        /// <summary>
        /// Set by FeedingStarted or by accelerated feeding and cleared when the panel hides;
        /// GetXpGain returns 0 while it is null.
        /// </summary>
        FeedingBucket _activeBucket;
        VOAnimalNeed _foodNeed;

        public String AcceleratePopupTitleLocaKey;
        public String AcceleratePopupTextLocaKey;

        bool _isTrough;
        uint _animalCount;

        protected override NeedType NeedType
        {
            get
            {
                return Needs.NeedType.Food;
            }
        }

        protected override void Init()
        {
            base.Init();

            AddSubscribtionForCleanup(_bus.Subscribe<ToggleFeedingUIMessage>(OnToggle));
            AddSubscribtionForCleanup(_bus.Subscribe<AnimalFeededMessage>(OnAnimalFeeded));

            // When the need is finished, the widget asks for the cursor to be hidden.
            OnNeedFinishedCallback = () =>
            {
                _bus.Publish(new ToggleCursorVisibilityMesssage(this, false));
            };
        }

        protected override void ToggleVisible(bool visible, bool calledByInit = false)
        {
            base.ToggleVisible(visible, calledByInit);

            Hide.gameObject.SetActive(visible);
            ButtonFree.gameObject.SetActive(visible);
            ButtonNormal.gameObject.SetActive(visible);
            ButtonPremium.gameObject.SetActive(visible);

            // Trough refills hide the progress bar and fast-forward button and use their own hint
            // text under the same hint id. Every time the panel opens, a hand hint repeats every 5
            // seconds, starting after 5.
            if (visible)
            {
                if (_isTrough)
                {
                    Progress.gameObject.SetActive(false);
                    ButtonFastForward.gameObject.SetActive(false);

                    _bus.Publish(new ShowHintMessage(this, new HintConfig("hint_food_selection", Loca.Get("hint_refill_feeding_trough"), null, false)));
                }
                else
                {
                    Progress.gameObject.SetActive(true);
                    ButtonFastForward.gameObject.SetActive(true);

                    _bus.Publish(new ShowHintMessage(this, new HintConfig("hint_food_selection", Loca.Get("hint_food_selection"), null, false)));
                }
                Animator.SetBool("IsOpen", true);
                InvokeRepeating("ShowFeedingHint", 5f, 5f);
            }
            else
            {
                // Closing removes the hint, forgets the chosen bucket and stops the repeating hand
                // hint.
                _bus.Publish(new HideHintMessage(this, "hint_food_selection"));
                _activeBucket = null;
                Animator.SetBool("IsOpen", false);
                CancelInvoke("ShowFeedingHint");
            }
        }

        void ShowFeedingHint()
        {
            _bus.Publish(new EffectMessage(this, new AnimatedEffect(ButtonFree.transform.position, "TutorialHandDragLeft")));
        }

        public void OnCancel()
        {
            ToggleVisible(false, false);
            CancelInvoke("ShowFeedingHint");
            _bus.Publish(new ToggleAdvisorButtonMessage(this));
        }

        public void FeedingAborted()
        {
            // Waits 0.2 seconds before finishing, with the success flag set to false.
            StartCoroutine(FinishAfterDelay(0.2f, false));
        }

        public void FeedingStarted(FeedingBucket bucket)
        {
            CancelInvoke("ShowFeedingHint");
            _bus.Publish(new HideHintMessage(this, "hint_food_selection"));
            _activeBucket = bucket;

            // Only the picked bucket stays visible. The cancel button goes away, and the button
            // container follows one frame later.
            ButtonFree.gameObject.SetActive(ButtonFree == bucket);
            ButtonNormal.gameObject.SetActive(ButtonNormal == bucket);
            ButtonPremium.gameObject.SetActive(ButtonPremium == bucket);
            ButtonCancel.gameObject.SetActive(false);

            StartCoroutine(DelayedButtonContainerHide());

            XpLabel.MaxAmount = GetMaxProgress();
        }

        /// <summary>
        /// SetEnclosure runs before ToggleVisible so the visibility logic and the price setup see
        /// the new enclosure. Nothing is priced on close or when the enclosure has no animals.
        /// </summary>
        private void OnToggle(ToggleFeedingUIMessage msg)
        {
            _isTrough = msg.IsTrough;
            SetEnclosure(msg.Enclosure);
            ToggleVisible(msg.Visible, false);
            _bus.Publish(new ToggleAdvisorButtonMessage(this));

            if (!msg.Visible)
            {
                return;
            }

            AnimalDataProvider animalInEnclosure = _animals.FirstOrDefault();
            if (animalInEnclosure != null)
            {
                _animalCount = (uint) _animals.Count();
                // One food need, from the first animal's template, prices the whole enclosure.
                _foodNeed = animalInEnclosure.Template.Needs.FirstOrDefault(n => n.NeedType == NeedType.Food);
                if (!msg.IsTrough)
                {
                    InitPrices(_foodNeed);
                }
                else
                {
                    InitTroughPrices(_foodNeed);
                }
            }
        }

        /// <summary>
        /// Prices scale with the animal count. With BasePrice 500 and 4 animals, normal costs 500*4
        /// = 2000 default currency and premium costs ceil(500/250)*4 = 8 premium currency. Free
        /// stays at 0.
        /// </summary>
        void InitPrices(VOAnimalNeed need)
        {
            ButtonFree.SetData(new VOPrice(0, Currency.Default), "x1", FoodType.Free, _enclosure, false);
            ButtonNormal.SetData(new VOPrice((uint)(need.BasePrice * _animalCount), Currency.Default), "x2", FoodType.Normal, _enclosure, false);
            ButtonPremium.SetData(new VOPrice((uint)(Math.Ceiling(need.BasePrice/250f) * _animalCount), Currency.Premium), "x3", FoodType.Premium, _enclosure, false);
        }

        void InitTroughPrices(VOAnimalNeed need)
        {
            ButtonFree.SetData(new VOPrice(0, Currency.Default), "x1", FoodType.Free, _enclosure, _isTrough);

            // The configured gain for each food type multiplies the ordinary price, so one refill
            // pays for that many feedings.
            var normalsFeedingGain = (uint)Const.Get("feeding_trough_charge_gain_"+FoodType.Normal.ToString().ToLower());
            ButtonNormal.SetData(new VOPrice((uint)(need.BasePrice*normalsFeedingGain * _animalCount), Currency.Default), "x2", FoodType.Normal, _enclosure, _isTrough);

            var premiumMultiplier = (uint) Const.Get("feeding_trough_charge_gain_"+FoodType.Premium.ToString().ToLower());
            ButtonPremium.SetData(new VOPrice((uint)(Math.Ceiling(need.BasePrice / 250f)*premiumMultiplier * _animalCount),
                Currency.Premium), "x3", FoodType.Premium, _enclosure, _isTrough);
        }

        /// <summary>
        /// The effects start at the fed animal's cell centre, and the need progress is advanced at
        /// the cell's world position.
        /// </summary>
        private void OnAnimalFeeded(AnimalFeededMessage msg)
        {
            msg.Animal.PlaySound();
            PlaySmallXpEffects(msg.Animal.Owner.Spatial.Cell.CenterWorldPos());
            ProgressNeed(msg.Animal.Owner.Spatial.Cell.ToWorldPos());
        }

        protected override int GetXpGain(AnimalDataProvider animal)
        {
            if (animal == null || _activeBucket == null)
            {
                return 0;
            }
            var need = animal.Template.Needs.FirstOrDefault(n => n.NeedType == NeedType.Food);

            // Example: with Xp 10, free food gives 10, normal 20 and premium 30.
            int xpGain = need.GetXpGain(_activeBucket.FoodType);
            return xpGain;
        }

        protected override EnclosureNeedModule GetModule()
        {
            return _enclosure.Owner.GetModule<EnclosureNeedFoodModule>();
        }

        /// <summary>
        /// Waiting until the end of the frame hides the container after the bucket selection is
        /// finished.
        /// </summary>
        private IEnumerator DelayedButtonContainerHide()
        {
            yield return new WaitForEndOfFrame();
            Hide.gameObject.SetActive(false);
            ButtonFastForward.gameObject.SetActive(false);
        }

        /// <summary>
        /// Accelerated feeding counts as premium food, so the XP per animal and the progress
        /// maximum are taken from the premium gain.
        /// </summary>
        protected void PlayXpEffects(bool accelerated)
        {
            if (accelerated)
            {
                _activeBucket = ButtonPremium;
                Progress.MaxAmount = GetMaxProgress();
            }

            PlayXpEffects();
        }

        public void FastForwardButtonPressed()
        {
            AccelerateFeedingRequest request = new AccelerateFeedingRequest(_enclosure.Owner.GetModule<EnclosureNeedFoodModule>());
            // The XP effects play only when the user confirms and the payment manager reports that
            // the request succeeded.
            request.ShowConfirmationPopup(Loca.Get(AcceleratePopupTitleLocaKey), Loca.Get(AcceleratePopupTextLocaKey),
                (_) => { if (_paymentManager.ExecuteRequest(request)) { PlayXpEffects(true); } }, "icon_fast_forward", null, "alert_button_yes");
        }
    }
}
