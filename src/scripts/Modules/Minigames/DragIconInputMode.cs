/*
 * Drag mode for minigame icons that hides the source icon while a drag runs and shows it again
 * when the drag cleans up.
 */
using Assets.Scripts;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    public class DragIconInputMode : DragDropDragMode
    {
        private readonly Image _icon;

        public DragIconInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragIconControl controle)
            : base(manager, messageBus, draggedObject, cursor, controle)
        {
            _icon = controle.Icon;
            // Assigned after the base constructor runs, so the mask holds only the bit of the
            // MiniGames layer.
            _layerMask = 1 << LayerMask.NameToLayer("MiniGames");
        }

        public override void Start()
        {
            base.Start();

            _icon.enabled = false;
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            _icon.enabled = true;
        }
    }
}
