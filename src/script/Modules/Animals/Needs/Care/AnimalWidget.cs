/*
 * Base for the on-screen widgets that guide the player through meeting one need for every animal
 * in an enclosure. Subclasses name the need type and the enclosure need module, call SetEnclosure
 * before showing, and call ProgressNeed once for each animal served. Showing the widget hides
 * other windows, focuses the camera on the enclosure and fills the progress bar and XP label. The
 * need finishes when the bar fills, a trough is charged or the finish button is clicked;
 * FinishAfterDelay then plays the XP effects and commits the input mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Play;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Scripts;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
    public abstract class AnimalWidget : ViewModelBehavior
    {
        public ProgressBar Progress;
        public AmountLabel XpLabel;
        public UnityEngine.UI.Button ButtonCancel;
        public UnityEngine.UI.Button ButtonFinished;
        public UnityEngine.UI.Button ButtonFastForward;
        public List<UnityEngine.GameObject> HideOnShow;

        protected abstract NeedType NeedType { get; }
        protected abstract EnclosureNeedModule GetModule();

        protected EnclosureDataProvider _enclosure;
        protected IPaymentManager _paymentManager;
        protected IInputManager _inputManager;
        /// <summary>
        /// Filled by SetEnclosure. Every progress and XP value is read from it, and the first
        /// animal's XP is used for all animals.
        /// </summary>
        protected IEnumerable<AnimalDataProvider> _animals;

        /// <summary>
        /// Set once the bar fills so that the finish sequence starts only once; it is reset each
        /// time the widget is shown.
        /// </summary>
        protected bool _finishing = false;
        /// <summary>
        /// Optional hook that a subclass can set. It runs when the last XP drop lands, before the
        /// delayed finish.
        /// </summary>
        protected System.Action OnNeedFinishedCallback;

        protected AnimalWidget() : base()
        {
        }

        protected override void registerServices()
        {
            base.registerServices();
            this._paymentManager = _serviceLocator.GetService<IPaymentManager>();
            this._inputManager = _serviceLocator.GetService<IInputManager>();
        }

        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<TroughChargedMessage>(OnTroughCharged));
            AddSubscribtionForCleanup(_bus.Subscribe<DeInitializeApplicationMessage>(OnDeInit));
            // Starts hidden; calledByInit stops this hide from publishing the unfocus and zoom-out
            // messages.
            ToggleVisible(false,true);
        }

        private void OnDeInit(DeInitializeApplicationMessage obj)
        {
            // Hides without the init flag, so the unfocus and zoom-out messages are still
            // published.
            ToggleVisible(false, false);
        }

        private void OnTroughCharged(TroughChargedMessage obj)
        {
            _serviceLocator.GetService<ISoundManager>().PlaySound("feed_trough");

            // A charged trough finishes the need after 0.5 s, with effects and a commit.
            StartCoroutine(FinishAfterDelay(0.5f));
        }

        protected void SetEnclosure(EnclosureDataProvider enclosure)
        {
            _enclosure = enclosure;
            if (_enclosure != null)
            {
                // Select is deferred, so each enumeration of _animals runs the selection again
                // over the returned collection.
                _animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().Select(e => e.GetModule<AnimalDataProvider>());
            }
        }

        protected virtual void ToggleVisible(bool visible, bool calledByInit = false)
        {
            foreach (UnityEngine.GameObject go in HideOnShow)
            {
                go.SetActive(!visible);
            }
            Progress.gameObject.SetActive(visible);
            ButtonCancel.gameObject.SetActive(visible);
            ButtonFinished.gameObject.SetActive(visible);
            ButtonFastForward.gameObject.SetActive(visible);

            // Showing the widget resets _finishing, so the check below always hides the finish
            // button in that case.
            if(visible) {
                _finishing = false;
            }
            if(!_finishing) {
                ButtonFinished.gameObject.SetActive(false);
            }
            if (_enclosure != null && _enclosure.Owner != null)
            {
                // Keeps the enclosure's need module flag for handling the need in step with
                // visibility.
                GetModule().IsHandlingNeed = visible;
            }

            if (visible)
            {
                _bus.Publish(new HideAllWindowsMessage(this));
                float barycenterX, barycenterY;
                // The camera focuses on the cell at the truncated barycenter of the enclosure's
                // occupied cells, limited to their bounds.
                _enclosure.Owner.Spatial.OccupiedCells.CalcBarycenter(out barycenterX, out barycenterY);
                Cell barycenterCell = Cell.GetCell((int)barycenterX, (int)barycenterY);
                _bus.Publish(new FocusMessage(barycenterCell, this, true, true, _enclosure.Owner.Spatial.OccupiedCells.Bounds));
                _bus.Publish(new ZoomCameraMessage(this, ZoomType.FIXED, 0.75f));
                // Example: 4 animals whose need pays 5 XP, with 1 already satisfied, give progress
                // 1 of 4 and XP 5 of 20.
                int xpGain = GetXpGain(_animals.First());
                int starsCurrent = GetProgress();
                Progress.MaxAmount = _animals.Count();
                Progress.CurrentAmount = starsCurrent;

                XpLabel.MaxAmount = GetMaxProgress();
                XpLabel.CurrentAmount = starsCurrent * xpGain;
            }
            else
            {
                if (!calledByInit)
                {
                    _bus.Publish(new UnfocusMessage(this));
                    _bus.Publish(new ZoomCameraMessage(this, ZoomType.OUT, 0.7f));
                }
            }
        }
        protected virtual void ProgressNeed(Vector3 worldPosition)
        {
            AnimalDataProvider primaryAnimal = _animals.First();
            int xpGain = GetXpGain(primaryAnimal);

            var newPos = WorldGUIUtils.World2UIPosition(worldPosition);
            var xpDropEffect = new CollectEffect(IconUtils.GetIcon("icon_level"), newPos, XpLabel.DropLocation.position, xpGain, false, "XPSparcleEffect");
            
            // Each call adds one animal to the progress and adds the first animal's XP, whatever
            // the position.
            Progress.CurrentAmount += 1;
            XpLabel.CurrentAmount += xpGain;

            // The finish waits for this drop's effect to land. The callback is attached before the
            // effect is published below, and the fast-forward button is hidden at the same time.
            if (Progress.CurrentAmount == Progress.MaxAmount 
                && !_finishing)
            {
                _finishing = true;
                ButtonFastForward.gameObject.SetActive(false);
                xpDropEffect.SetOnDoneCallback(() =>
                {
                    if (OnNeedFinishedCallback != null)
                    {
                        OnNeedFinishedCallback();
                    }
                    StartCoroutine(FinishAfterDelay(0.2f));
                });
            }

            _bus.Publish(new EffectMessage(this, xpDropEffect));
        }

        protected IEnumerator FinishAfterDelay(float delay, bool playEffects = true)
        {
            yield return new WaitForSeconds(delay);
            if (playEffects)
            {
                PlayXpEffects();
            }
            // With effects the mode is committed; without them it is cancelled.
            _inputManager.StopInputMode(playEffects ? InputModeStop.Commit : InputModeStop.Cancel);
        }

        protected virtual int GetXpGain(AnimalDataProvider animal)
        {
            if (animal == null)
            {
                return 0;
            }

            // Returns the XP of the template's entry for this widget's need type; a null animal
            // gives 0.
            return animal.Template.Needs.FirstOrDefault(n => n.NeedType == NeedType).Xp;
        }

        protected virtual int GetProgress()
        {
            // Counts the animals whose need is no longer active; ActiveNeeds must contain an entry
            // for NeedType.
            return _animals.Count(a => a.Data.ActiveNeeds[NeedType] == false);
        }

        protected virtual int GetMaxProgress()
        {
            int xpGain = GetXpGain(_animals.First());
            return _animals.Count() * xpGain;
        }

        public void FinishButtonClicked()
        {
            StartCoroutine(FinishAfterDelay(0.2f));
        }

        protected void PlayXpEffects()
        {
            // Flies the label's full maximum XP to the level bar, not the amount collected so far,
            // then plays a burst at the label.
            CollectEffect xpDropEffect = new CollectEffect(IconUtils.GetIcon("icon_level"), XpLabel.DropLocation.position, LevelBar.Instance.XP_DROP_LOCATION, XpLabel.MaxAmount, false, "XPSparcleEffect");
            _bus.Publish(new EffectMessage(this, xpDropEffect));
            ParticleVisualEffect vfx2 = new ParticleVisualEffect(XpLabel.DropLocation.position, Vector3.zero, "XPSparcleEffect_Explosion");
            _bus.Publish(new EffectMessage(this, vfx2));

            if (Progress.StaticRefillEffect != null)
            {
                Progress.UpdateStaticEffectEmission(0);
            }
        }

        protected void PlaySmallXpEffects(Vector3 worldPosition)
        {
            Vector2 newPos = WorldGUIUtils.World2UIPosition(worldPosition);
            ParticleVisualEffect vfx = new ParticleVisualEffect(newPos, Vector3.zero, "XPSparcleEffect_Explosion_Small");
            _bus.Publish(new EffectMessage(this, vfx));
        }

        protected void ToggleRim(bool active, Color color)
        {
            var intensity = active ? 1 : 0;
            if (!active)
            {
                color = new Color(0, 0, 0, 0);
            }
        }
    }
}
