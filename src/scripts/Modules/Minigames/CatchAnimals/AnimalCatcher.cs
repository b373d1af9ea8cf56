/*
 * Supplies the draggable catching tool and wobbles it as an idle hint. AnimalCatchModule catches
 * an animal when the dragged object is this component, which DragSource returns. Update adds time
 * only while no drag runs or the drag manager is not yet available. Whenever more than 1 second
 * has built up, it plays the wobble and resets the count.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Minigames.CatchAnimals
{
	public class AnimalCatcher : MonoBehaviour, IDragObjectDataProvider
	{
		public Animation WobbleAnimation;
		public Image Icon;

		private EnsuredService<DragDropManager> _dragDropManager = new EnsuredService<DragDropManager>();
		private float _deltaSinceLastDrag = 0f;
		private const float WOBBLE_THRESHOLD = 1f;

		public DragDropControle DragControle
		{
			get
			{
				return new DragIconControl(Icon);
			}
		}

		public DragCursorType DragCursorType { get { return DragCursorType.CatchAnimals; } }

		public Transform DragObjectPosition { get { return transform; } }

		public object DragSource { get { return this; } }

		public bool MayDrag { get { return true; } }

		public Sprite Sprite { get { return IconUtils.GetIcon("icon_catch_animal"); } }

		void Update()
		{
			if (!_dragDropManager.Ensured || !_dragDropManager.Service.IsDragging)
				_deltaSinceLastDrag += Time.deltaTime;

			if (_deltaSinceLastDrag > WOBBLE_THRESHOLD)
			{
				WobbleAnimation.Play();
				_deltaSinceLastDrag = 0.0f;
			}
		}
	}
}
