/*
 * Drives the on-screen panel used while placing objects. It listens to the input manager's mode
 * changes. For a committable mode it shows itself, registers as that mode's button provider,
 * toggles the rotate button, and fills the price, buy-limit and enclosure-space texts; for any
 * other mode it hides. Cancel and confirm go back to the input manager, with confirmation routed
 * through the placement mode's callback. When a price first appears, HighlightPrice plays an
 * animation and keeps the confirm button disabled until it ends.
 */
using System;
using System.Collections;
using System.Linq;

using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Extensions;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;

using UnityEngine;
using UnityEngine.UI;

using Math = System.Math;

namespace GalsaNia.Quatatia.Input.Scripts
{

	/// <summary>
	/// Provides the buttons used while placing objects.
	/// </summary>
	public class PlacementButtonProvider : MonoBehaviour
	{

		/// <summary>
		/// The cancel.
		/// </summary>
		public PlacementButton CancelButton;

		/// <summary>
		/// The confirm.
		/// </summary>
		public PlacementButton ConfirmButton;

		/// <summary>
		/// The rotate.
		/// </summary>
		public PlacementButton RotateButton;
		
		public PriceDisplayConfig PriceDisplay;

		public Text LimitDisplay;
		
		public Text SpaceDisplay;

		public Text ExtensionDisplay;
		
		/// <summary>
		/// The requested confirm state; the button's real state also depends on _blockingConfirm.
		/// </summary>
		private bool _confirmEnabled;

		private InputManager _input;

		private IPlacementInputMode _placementInputMode;

		/// <summary>
		/// True while the price highlight runs; it masks ConfirmEnabled so the button stays
		/// disabled.
		/// </summary>
		private bool _blockingConfirm;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="GalsaNia.Quatatia.Input.Scripts.PlacementButtonProvider"/> confirm enabled.
		/// </summary>
		/// <value><c>true</c> if confirm enabled; otherwise, <c>false</c>.</value>
		public bool ConfirmEnabled
		{
			get { return _confirmEnabled; }
			// Reapplies the combined state, so assigning the current value again refreshes the
			// button once the block ends.
			set
			{
				_confirmEnabled = value;

				if (this.ConfirmButton != null)
				{
					this.ConfirmButton.isEnabled = _confirmEnabled && !_blockingConfirm;
				}
			}
		}

		protected void Awake()
		{
			IServiceLocator serviceLocator = ServiceLocator.Instance;
            
			// The cast throws InvalidCastException if the registered IInputManager is a different
			// implementation.
			_input = (InputManager)(serviceLocator.GetService<IInputManager>());
			_input.OnInputModeChanged += OnInputModeChanged;

			// Starts hidden until a committable mode appears.
			Hide();
		}

		public void CancelInputMode()
		{
			_input.StopInputMode(InputModeStop.Cancel);
		}

		public void ConfirmInputMode()
		{
			// Valid only while the current mode is a placement mode; the mode reports its decision
			// through the callback.
			_placementInputMode.ConfirmPlacement(OnPlacementConfirmed);
		}

		private void OnPlacementConfirmed(bool confirmed)
		{
			// A refused placement cancels the mode rather than leaving it open.
			if (confirmed)
			{
				_input.StopInputMode(InputModeStop.Confirm);
			}
			else
			{
				CancelInputMode();
			}
		}

		public void Rotate()
		{
			// Turns by 90 degrees per press, and only in modes that support rotation.
			if (_input.GetCurrentInputMode() is IRotationInputMode)
			{
				(_input.GetCurrentInputMode() as IRotationInputMode).Rotate(90f, true);
			}
		}

		#region Interface

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public void Show()
		{
			this.gameObject.SetActive(true);
			// Clears any block left by an interrupted highlight.
			_blockingConfirm = false;
		}

		public void Animiate()
		{
			var animation = ConfirmButton.Button.GetComponent<Animation>();
			if (animation != null)
			{
				animation.Play();
			}

		}

		#endregion CheckInput

		private void OnInputModeChanged(object sender, EventArgs e)
		{

			// Null when the new mode does not place objects.
			this._placementInputMode = _input.GetCurrentInputMode() as IPlacementInputMode;
			if (_input.GetCurrentInputMode() is ICommittableInputMode)
			{
				this.RotateButton.gameObject.SetActive(false);

				Show();

				if (_input.GetCurrentInputMode() is IRotationInputMode && (_input.GetCurrentInputMode() as IRotationInputMode).ShowRotateButton)
				{
					this.RotateButton.gameObject.SetActive(true);
				}

				if (_input.GetCurrentInputMode() is ICommittableInputMode)
				{
					((ICommittableInputMode) _input.GetCurrentInputMode()).ButtonProvider = this;
				}

                // True only when no price was shown and the new mode has one, e.g. null to 50 but
                // not 50 to 80. Hide keeps the old price, so moving between two priced modes does
                // not trigger the highlight. This line and those below expect the committable mode
                // to also be a placement mode.
                bool priceChanged = this.PriceDisplay.Price == null && _placementInputMode.Price != null;

				this.PriceDisplay.Price = _placementInputMode.Price;

				var createEntityInputMode = _placementInputMode as CreateEntityInputMode;
				if (createEntityInputMode != null && createEntityInputMode.ShopItem != null) {
					LimitDisplay.transform.parent.gameObject.SetActive (true);

					var buyCount = ServiceLocator.Instance.GetService<IShopManager>().GetBuyAmount (createEntityInputMode.ShopItem);
					// Shows the bought count over the buy limit for the player's level, e.g. 3/5.
					LimitDisplay.text = buyCount + "/" + createEntityInputMode.ShopItem.GetCurrentBuyLimit(ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level);

				} else {
					LimitDisplay.transform.parent.gameObject.SetActive (false);
				}

				var enclosureExtensionInputMode = _placementInputMode as EnclosureExtensionInputMode;
				if  (enclosureExtensionInputMode != null) {

					var enclosureContainer = enclosureExtensionInputMode.Enclosure.GetModule<EnclosureContainerModule> ();

					if (enclosureContainer.ContainsAnimals) {
						// The space needed per animal and MaxMates come from the first contained
						// animal; the count shown covers all contained animals.
						var animalData = enclosureContainer.GetContainedObjectsByModule<Modules.Animals.Park.AnimalDataProvider> ().First ().GetModule<Modules.Animals.Park.AnimalDataProvider> ();
						var enclosureData = enclosureExtensionInputMode.Enclosure.GetModule<EnclosureDataProvider> ();
						var extensionSpace = Const.Get("enclosure_extension_space_added");
						var currentRoommates = (enclosureData.Data.Space/animalData.Template.NeededSpace);

						SpaceDisplay.gameObject.SetActive (true);
						SpaceDisplay.text = Loca.Get ("animal_count_info", "current", enclosureContainer.GetContainedObjectsByModule<Modules.Animals.Park.AnimalDataProvider> ().Count() + "", "space", currentRoommates + "", "max", animalData.Template.MaxMates + "");

						ExtensionDisplay.gameObject.SetActive (true);
						if (currentRoommates >= animalData.Template.MaxMates) {
							ExtensionDisplay.text = Loca.Get("enclosure_max_roommates_reached");
						} else {
							// Counts the extensions needed to reach the next multiple of
							// NeededSpace: Space 14, NeededSpace 4 and extension space 2 give (4 -
							// 2) / 2 = 1. When Space is already a multiple, the full NeededSpace
							// is counted, so Space 12 gives 4 / 2 = 2.
							var remainingExtensions = (int)Math.Ceiling((animalData.Template.NeededSpace - enclosureData.Data.Space % animalData.Template.NeededSpace) / extensionSpace);
							ExtensionDisplay.text = Loca.Get ("enclosure_extensions_remaining", "amount", remainingExtensions + "");
						}
						
					} else {
						SpaceDisplay.gameObject.SetActive(false);
						ExtensionDisplay.gameObject.SetActive(false);	
					}
				} else {
					SpaceDisplay.gameObject.SetActive(false);
					ExtensionDisplay.gameObject.SetActive(false);
				}
				
               
				if (priceChanged)
				{
					StartCoroutine(HighlightPrice());
				}
				
			}
			else
			{
				Hide();
			}
		}

		private IEnumerator HighlightPrice()
		{
			this._blockingConfirm = true;
			// Disables the button component directly, in addition to blocking through the
			// ConfirmEnabled state.
			this.ConfirmButton.enabled = false;

			var anim = this.PriceDisplay.gameObject.GetComponent<Animation>();
			anim.Play();

			// Waits for one play of the clip before lifting the block.
			yield return new WaitForSeconds(anim.clip.length);

			this._blockingConfirm = false;

			this.ConfirmEnabled = _confirmEnabled;
		}


		protected Vector3 GetWorldPosition()
		{
			if (_placementInputMode != null)
			{
				// Averages the centres of the occupied cells: cells (2,3) and (3,3) give (3, 0,
				// 3.5). With no occupied cells, the division by zero yields NaN components.
				Vector3 result = new Vector3();

				foreach (Cell c in _placementInputMode.OccupiedCells)
				{
					result += new Vector3(c.X + 0.5f, 0, c.Y + 0.5f);
				}
				result /= _placementInputMode.OccupiedCells.Count();

				return result;
			}
			else
			{
				// Without a placement mode, maps the last handled touch onto the ground plane,
				// with Y negated into Z.
				var result = new Vector3(_input.HandledTouchX, 0, -_input.HandledTouchY);

				return result;
			}
		}

	}
}
