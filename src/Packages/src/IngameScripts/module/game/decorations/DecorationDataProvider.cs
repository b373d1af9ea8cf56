/*
 * The data module for a decoration entity. It sets the remove, update and create action names used
 * by the park-object provider base, and supplies the click, context-menu and popularity hooks. A
 * static counter goes up in the constructor and down in the finalizer, so it falls only when the
 * garbage collector finalizes an instance.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.WebServices.Batches;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Decoration {

	public class DecorationDataProvider : ParkObjectDataProvider<VODecorationTemplate, VODecoration>, IEntityClickedModule, IContextMenuButtonProvider, IContextMenuProvider, IPopularityGranter {

		public static int InstanceCount = 0;
		private IUnlockManager _unlockManager;

		public DecorationDataProvider(GameEntity owner, VODecorationTemplate template, VODecoration deco, IBatchManager executionBatchManager, IMessageBus messageBus, IUnlockManager unlockManager)
			: base(owner, template, deco, GameEntityTypeZoo.DECORATIONS, executionBatchManager) {
			removalAction = "removeDecoration";
			updateAction = "updateDecoration";
			createAction = "createDecoration";
			_unlockManager = unlockManager;
			InstanceCount++;
			// Plants get a different default sound than other decoration types.
			if (DecorationType == DecorationType.PLANT) {
				_defaultSound = "ball_kick";
			}
		}

		public DecorationType DecorationType {
			get{ return template.Type; }
		}

		~DecorationDataProvider() {
			InstanceCount--;
		}

		#region IEntityClickedModule impl
		/// <summary>
		/// Clicks are reported as handled only in the player's own park.
		/// </summary>
		public bool EntityClicked(bool ownPark) {
			if (ownPark)
				return true;
			return false;
		}
		#endregion

		#region IContextMenuButtonProvider impl
		/// <summary>
		/// An iterator that yields no buttons or one delete button. The unlock check runs when the
		/// sequence is enumerated, not when this method is called.
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig() {
			if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusDeleteButton)) {
				ContextMenuButtonConfig delete = new ContextMenuButtonConfig();
				delete.Icon = "icon_back_to_inventory";
				delete.CloseOnClick = true;
				delete.ClickDelegate = new ContextMenuButton.ContextMenuButtonClicked(OnRemoveDecoration);
				delete.ToolTip = Loca.Get("collect_decoration");
				yield return delete;
			}
		}

		/// <summary>
		/// Clicking the delete button commits removal of the whole entity.
		/// </summary>
		private void OnRemoveDecoration(ContextMenuButton button) {
			CommitEntityRemoval();
		}
		#endregion

		public bool AvoidContextMenuWhenHandled { get { return false; } }

		#region IContextMenuProvider impl
		public Type ContextMenu {
			get {
				return typeof(DecorationContextMenu);
			}
		}
		#endregion

		#region IPopularityGranter impl
		public int Popularity { get { return Template.Popularity; } }
		#endregion

	}

}
