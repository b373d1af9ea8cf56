/*
 * Input mode that is active while the player scrubs an enclosure clean by dragging. Start hides
 * all windows, shows the cleaning hint and finds the Animator on the cursor icon; dragging sets
 * its Clean flag and ending the drag clears it. Each cell change moves one trail tracker on the
 * enclosure stage, which is created lazily under a fixed name. Commit runs CleanEnclosureCommand,
 * closes the care UI, hides the hint and stops the tracker; Cancel only hides the hint and stops
 * the tracker.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Assets.Scripts.Motion;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care {

	public class CleanEnclosureInputMode : DragDropDragMode {

		const string HintId = "hint_clean_enclosure_input_mode";
		const string TrackerName = "playerCleaning";

		EnclosureDataProvider _enclosure;
		Animator animController;
		EnclosureStageModule _stage;
		InteriorTrailsTracker _lastTracker;

		public CleanEnclosureInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, CleanEnclosureControl controle) : base(manager, messageBus, draggedObject, cursor, controle) {
			// Restricts hits to the EnclosureDirt layer by shifting one bit to that layer's index,
			// so layer n becomes mask 2^n.
			_layerMask = 1 << LayerMask.NameToLayer("EnclosureDirt");
			_enclosure = controle.Enclosure;
			_stage = _enclosure.Owner.GetModule<EnclosureStageModule>();
		}

		public override bool IsHotZone(GalsaNia.Core.Game.Cell cell) {
			// No cell ever counts as a hot zone in this mode.
			return false;
		}

		public override void Start() {
			base.Start();
			_messageBus.Publish(new HideAllWindowsMessage(this));
			_messageBus.Publish(new ShowHintMessage(this, new HintConfig(HintId, Loca.Get(HintId), null, false, HintPriority.Normal, 0f)));
			animController = _cursorIcon.GetComponent<Animator>();
		}

		public override void OnDrag(PointerEventData eventData) {
			base.OnDrag(eventData);
			if(animController != null) {
				animController.SetBool("Clean", true);
			}
		}

		public override void OnEndDrag(PointerEventData eventData) {
			// Unlike OnDrag, this override does not call the base method; it only resets the
			// cleaning animation.
			if(animController != null) {
				animController.SetBool("Clean", false);
			}
		}

		public override void Commit() {
			base.Commit();
			CleanEnclosureCommand command = new CleanEnclosureCommand(_enclosure);
			command.Execute();
			_messageBus.Publish(new ToggleCareUIMessage(this, null, false));
			_messageBus.Publish(new HideHintMessage(this, HintId));
			StopLastTracker();
		}

		public override void Cancel() {
			base.Cancel();
			_messageBus.Publish(new HideHintMessage(this, HintId));
			StopLastTracker();
		}

		protected override void OnCellChanged(GalsaNia.Core.Game.Cell cell) {
			base.OnCellChanged(cell);
			PositionTrackTarget target = new PositionTrackTarget(HordeBridge.V2(CellExtensions.ToWorldPos(cell)));
			// The first cell creates and registers the tracker, and later cells only retarget it,
			// so the stage holds a single tracker under TrackerName for the whole drag.
			if(_lastTracker == null) {
				_lastTracker = new InteriorTrailsTracker(target, TrailsTracker.Behaviour.Lazy);
				_lastTracker.InteriorDepth = 0.5f;
				_stage.AddTracker(TrackerName, _lastTracker);
			} else {
				_lastTracker.Target = target;
			}
		}

		void StopLastTracker() {
			_stage.StopTracker(TrackerName);
		}
	}
}
