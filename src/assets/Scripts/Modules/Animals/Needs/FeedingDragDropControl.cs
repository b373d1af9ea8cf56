/*
 * Drag-drop control for a feeding bucket. It holds the bucket and its target enclosure and, when
 * the drag starts, creates a FeedingInputMode bound to that enclosure's stage module.
 */
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;

namespace GalsaNia.Quatatia.Modules.Animals.Needs {
	public class FeedingDragDropControl : DragDropControle {

		public FeedingDragDropControl(object draggedObject, EnclosureDataProvider enclosure, FeedingBucket bucket) : base(draggedObject) {
			Enclosure = enclosure;
			Bucket = bucket;
			// Defaults to no border scrolling; FeedingBucket turns it on after constructing the
			// control.
			ShouldScrollAtBorder = false;
		}

		public FeedingBucket Bucket { get; private set; }
		public EnclosureDataProvider Enclosure { get; private set; }

		public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon) {
			return new FeedingInputMode(manager, messageBus, draggedObject, icon, this, Enclosure.Owner.GetModule<EnclosureStageModule>());
		}
	}
}
