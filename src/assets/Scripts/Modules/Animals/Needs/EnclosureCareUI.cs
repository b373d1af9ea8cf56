/*
 * Care-need widget that drives manual enclosure cleaning. A ToggleCareUIMessage sets the care
 * module and shows or hides the widget. Showing it starts a clean-enclosure drag through the
 * DragDropManager and loads the progress bar from the removed and spawned dirt counts. Each
 * DirtRemovedMessage plays small XP effects and advances progress. The fast-forward button offers
 * a paid cleaning request behind a confirmation popup, and hiding the widget clears
 * OverrideNeedBehaviour on every animal.
 */
using System;
using System.Linq;

using UnityEngine;

using Assets.Scripts.Motion;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.DragDrop;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care {

	public class EnclosureCareUI : AnimalWidget {

		public string AcceleratePopupTitleLocaKey;
		public string AcceleratePopupTextLocaKey;

		EnclosureNeedCareModule _enclosureCareModule;

		protected override NeedType NeedType {
			get { return NeedType.Care; }
		}

		protected override void Init() {
			base.Init();
			AddSubscribtionForCleanup(_bus.Subscribe<ToggleCareUIMessage>(OnToggleUI));
			AddSubscribtionForCleanup(_bus.Subscribe<DirtRemovedMessage>(OnDirtRemoved));
			// When the need finishes, the drag cursor is hidden.
			OnNeedFinishedCallback = delegate() {
				_bus.Publish(new ToggleCursorVisibilityMesssage(this, false));
			};
		}

		void OnDirtRemoved(DirtRemovedMessage obj) {
			PlaySmallXpEffects(obj.WorldPosition);
			ProgressNeed(obj.WorldPosition);
		}

		protected override void ProgressNeed(Vector3 worldPosition) {
			// The last patches, one per animal, each satisfy an animal. For example, with 10
			// spawned and 3 animals, RemovedDirt values of 8, 9 and 10 pass this check, while 1 to
			// 7 only add one to the bar.
			if (_enclosureCareModule.RemovedDirt > _enclosureCareModule.SpawnedDirt - _animals.Count()) {
				// Picks the first animal not yet satisfied; marking it keeps the next qualifying
				// patch from picking the same animal.
				AnimalDataProvider animal = _animals.First(e => !e.OverrideNeedBehaviour);
				animal.OverrideNeedBehaviour = true; //hack we don't want animals to reset the need when the exact amount of dirt was removed
				animal.PlayAnimation("default_happy");
				animal.PlaySound();

				// Base progress and its effects are placed at the animal's root position rather
				// than at the dirt's position.
				base.ProgressNeed(HordeBridge.V3(animal.Owner.GetModule<AnimalMotionModule>().RootPosition));
			} else {
				Progress.CurrentAmount += 1;
			}
		}

		void OnToggleUI(ToggleCareUIMessage obj) {
			_enclosureCareModule = obj.Enclosure;
			if (obj.Show) {
				SetEnclosure(obj.Enclosure.Owner.GetModule<EnclosureDataProvider>());
			}
			ToggleVisible(obj.Show);
		}
			
		protected override void ToggleVisible(bool visible, bool calledByInit = false) {
			base.ToggleVisible(visible, calledByInit);
			if(visible) {
				CleanEnclosureControl control = new CleanEnclosureControl(this, _enclosure);
				ServiceLocator.Instance.GetService<DragDropManager>().DoDragDrop(this, IconUtils.GetIcon("icon_need_care"), control, DragCursorType.CleanEnclosure);
				// The bar is rebuilt from the module's counts each time the widget is shown. If
				// all dirt is already removed, the fast-forward button is hidden and _finishing is
				// set, so this happens only once.
				Progress.MaxAmount = _enclosureCareModule.SpawnedDirt;
				Progress.CurrentAmount = _enclosureCareModule.RemovedDirt;
				if(Progress.CurrentAmount == Progress.MaxAmount && !_finishing) {
					_finishing = true;
					ButtonFastForward.gameObject.SetActive(false);
				}
			} else if(_animals != null) {
				//HACK
				foreach(AnimalDataProvider animal in _animals) {
					animal.OverrideNeedBehaviour = false;
				}
			}
		}

		public void OnCancel() {
			ToggleVisible(false);
			ServiceLocator.Instance.GetService<GalsaNia.Core.Game.Input.IInputManager>().StopInputMode();
		}

		public void FastForwardButtonPressed() {
			AccelerateCleaningRequest request = new AccelerateCleaningRequest(_enclosureCareModule);
			_bus.Publish(new ToggleCursorVisibilityMesssage(this, false));
			bool accepted = false;
			// The first callback sets accepted only when the payment request succeeds; the later
			// callback restores the cursor only when it did not.
			request.ShowConfirmationPopup(Loca.Get(AcceleratePopupTitleLocaKey), Loca.Get(AcceleratePopupTextLocaKey), delegate(INotification yes) {
				if(_paymentManager.ExecuteRequest(request)) {
					PlayXpEffects();
					accepted = true;
				}
			}, "icon_fast_forward", delegate(INotification yes) {
                if(!accepted) {
                    _bus.Publish(new ToggleCursorVisibilityMesssage(this, true));
                }
			}, "alert_button_yes");
		}

		protected override int GetProgress() {
			// Counts only the per-animal tail: with 10 spawned, 3 animals and 9 removed, the
			// result is 9 - 7 = 2. Math.Max keeps it at zero before that tail.
			return Math.Max(0, _enclosureCareModule.RemovedDirt - (_enclosureCareModule.SpawnedDirt - _animals.Count()));
		}

		protected override int GetMaxProgress() {
			// The first animal's XP gain stands in for every animal.
			return _animals.Count() * GetXpGain(_animals.First());
		}

		protected override EnclosureNeedModule GetModule() {
			return _enclosure.Owner.GetModule<EnclosureNeedCareModule>();
		}
	}
}
