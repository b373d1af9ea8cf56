/*
 * Drives the two-step "animal grown" popup. ProcessData stores the animal and resets the grown
 * flag. Init then shows the baby model and schedules a pointer to appear after two seconds. The
 * first Grow call swaps in the adult model, shows the level and XP, plays the effect and
 * reschedules the pointer. The second Grow call claims the reward, if it is not yet granted, and
 * closes the popup.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Scripts
{
    using GalsaNia.Scripts.UI;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Agents;
    using GalsaNia.Quatatia.Modules.Animals.Commands;
    using GalsaNia.Quatatia.Modules.Animals.Park;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Services;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class AnimalGrownNotification : AbstractNotification<AnimalGrownNotificationData>
    {
        public UIGameEntityView EntityView;
        public GameObject AdultInfo;
        public Text Level;
        public Text Xp;
        public GameObject Pointer;
        public Text OverheadText;
        private AnimalDataProvider _animal;
        /// <summary>
        /// False for the first Grow call and true for the second, so one method serves both the
        /// reveal and the close.
        /// </summary>
        private bool _grown;
        private const float POINTER_SHOW_DELAY = 2f;
        public ParticleSystem AnimalGrowEffect;

        public void Grow()
        {
            // Cancelling the pending pointer and hiding it restarts the two-second delay on each
            // step.
            base.CancelInvoke("ShowPointer");
            this.Pointer.SetActive(false);
            if (!this._grown)
            {
                this.AdultInfo.gameObject.SetActive(true);
                this.OverheadText.gameObject.SetActive(true);
                // XP is the floor of popularity times the popularity factor plus one times the
                // level factor. With popularity 10, a popularity factor of 2 and a level factor of
                // 5, the result is floor(20 + 5) = 25.
                int num = (int) Math.Floor((double) ((this._animal.Template.Popularity * Const.Get("animal_growth_popularity_xp_factor")) + (1f * Const.Get("animal_growth_level_xp_factor"))));
                this.Xp.text = StringUtils.FormatNumber(num);
                this.Level.text = this._animal.Data.Level.ToString();
                // The adult model is chosen by the lowercased gender name, while Init uses "baby".
                this.EntityView.GameEntity = UIGameEntityRenderer.CreateGameObject(GameEntityTypeZoo.ANIMALS, (string) this._animal.Template.Id, this._animal.Data.Gender.ToString().ToLower());
                this.EntityView.GameEntity.GetModule<AnimationModule>().PlayAnimation("default_happy", null, true);
                this._grown = true;
                this.AnimalGrowEffect.Play();
                base.Invoke("ShowPointer", 2f);
            }
            else
            {
                if (!this._animal.Data.AdultRewardGranted)
                {
                    // The reward command runs only when the record is not yet flagged as granted.
                    new CollectAnimalGrownRewardCommand(this._animal).Execute();
                }
                base.Close();
            }
        }

        /// <summary>
        /// Reads _animal, so it relies on ProcessData having stored the animal first.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            this.AdultInfo.gameObject.SetActive(false);
            this.EntityView.GameEntity = UIGameEntityRenderer.CreateGameObject(GameEntityTypeZoo.ANIMALS, (string) this._animal.Template.Id, "baby");
            this.OverheadText.text = Loca.Get("text_animal_grown", new string[] { "animalName", ProductUtils.GetTranslation("product_" + (((string) this._animal.Template.Id))) });
            this.OverheadText.gameObject.SetActive(false);
            this.Pointer.SetActive(false);
            base.Invoke("ShowPointer", 2f);
        }

        protected override void ProcessData(AnimalGrownNotificationData data)
        {
            this._animal = data.Animal;
            this._grown = false;
        }

        private void ShowPointer()
        {
            this.Pointer.SetActive(true);
        }
    }
}
