/*
 * Runs the avatar editing screen. Every choice edits the manager's own avatar object directly and
 * rebuilds the preview, and closing the window saves through SaveChanges. The color picker lists
 * the variants of one type and group and remembers the previous choice so Cancel can restore it. A
 * locked variant leads either to a level popup or to a purchase, whose unlock message then applies
 * it. The equipment list shows one entry per group. List items call into this window by method
 * name through SendMessageUpwards.
 */
namespace GalsaNia.Quatatia.Modules.Avatar.Scripts
{
	using System.Linq;
	using GalsaNia.Scripts.UI;
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Modules.Animals.Park;
	using GalsaNia.Quatatia.Modules.Hints;
	using GalsaNia.Quatatia.Modules.Items.Products.Shop;
	using GalsaNia.Quatatia.Modules.Notifications.Messages;
	using GalsaNia.Quatatia.Modules.Settings;
	using GalsaNia.Quatatia.Modules.Windows;
	using GalsaNia.Quatatia.Services;
	using GalsaNia.Quatatia.User;
	using GalsaNia.Quatatia.User.Level;
	using UnityEngine;
	using UnityEngine.UI;

	public class AvatarWindow : BaseWindow
	{
		#region Editor

		public Text PlayerName;
		public GameObject ColorPicker;
		public SwipeListConfig ColorList;
		public Toggle HairToggle;
		public FavoriteAnimalSelection AnimalSelection;
		public Toggle GenderToggle;
		public HintViewModel Hint;

		#endregion

		#region bahavior

		private SwipeListContentProvider<EquipmentViewModel, IEquipmentTemplate> _colorListProvider;

		/// <summary>
		/// The template equipped when the picker opened; CancelColorSelection writes it back.
		/// </summary>
		private IEquipmentTemplate _originalColor;

		#endregion

		#region equipment

		public SwipeListConfig EquipmentList;

		private SwipeListContentProvider<EquipmentGroupViewModel, IEquipmentTemplate> _equipmentListProvider;
		public UIGameEntityView AvatarView;

		#endregion

		private VOAvatar _avatar;
		private IAvatarManager _avatarManager;
		private IUserManager _userManager;
		/// <summary>
		/// Together with _currentType, selects which variants UpdateColorList shows.
		/// </summary>
		string _currentGroupId;
		private EquipmentType _currentType;
		private ISettingsManager _settings;
		private IUserLevelProvider _levelProvider;

		public void OnGenderToggleValueChange()
		{
			_avatar.Gender = GenderToggle.isOn ? Gender.Male : Gender.Female;
			UpdateAvatar();
		}

		public void SelectSkinColor()
		{
			ColorPicker.SetActive(true);

			RememberOriginalColor(EquipmentType.Skin);
			_currentType = EquipmentType.Skin;
			// Takes the group of the first skin template found, so skin colors are expected to
			// share one group. First throws if there is no skin template.
			_currentGroupId = _avatarManager.Equipment.First(e => e.Type == _currentType).GroupId;
			UpdateColorList();
		}

		public void SelectHairColor()
		{
			ColorPicker.SetActive(true);

			RememberOriginalColor(EquipmentType.Hair);
			_currentType = EquipmentType.Hair;
			_currentGroupId = _avatarManager.Equipment.First(e => e.Type == _currentType).GroupId;

			UpdateColorList();
		}

		/// <summary>
		/// Called by name from EquipmentGroupViewModel, so renaming this method breaks the
		/// choose-color button.
		/// </summary>
		public void StartColorSelection(IEquipmentTemplate equipment)
		{
			ColorPicker.SetActive(true);

			RememberOriginalColor(equipment.Type);
			_currentGroupId = equipment.GroupId;
			_currentType = equipment.Type;
			UpdateColorList();
		}

		private void UpdateColorList()
		{
			// Lists every variant of the current type and group, owned or not.
			_colorListProvider.UpdateData(_avatarManager.Equipment.Where(e => e.Type == _currentType && e.GroupId == _currentGroupId));
			ColorList.UpdateDataProvider(_colorListProvider);
		}

		/// <summary>
		/// A type outside these six cases leaves _originalColor unchanged.
		/// </summary>
		private void RememberOriginalColor(EquipmentType type)
		{
		
			switch (type)
			{
				case EquipmentType.Skin:
					_originalColor = _avatarManager.GetEquipment(_avatar.SkinId);
					break;
				case EquipmentType.Hair:
					_originalColor = _avatarManager.GetEquipment(_avatar.HairId);
					break;
				case EquipmentType.LowerClothes:
					_originalColor = _avatarManager.GetEquipment(_avatar.LowerClothId);
					break;
				case EquipmentType.UpperClothes:
					_originalColor = _avatarManager.GetEquipment(_avatar.UpperClothId);
					break;
				case EquipmentType.Headdress:
					_originalColor = _avatarManager.GetEquipment(_avatar.HeaddressId);
					break;
				case EquipmentType.Shoes:
					_originalColor = _avatarManager.GetEquipment(_avatar.ShoeId);
					break;
			}
		}

		/// <summary>
		/// Called by name from EquipmentViewModel. An owned color applies at once. An unowned one
		/// whose MinLevel is above the player's level only shows a popup, for example MinLevel 5 at
		/// level 3. Otherwise the color is bought and applied when EquipmentUnlockedMessage
		/// arrives.
		/// </summary>
		public void ColorSelected(IEquipmentTemplate color)
		{
			if (_avatarManager.HasEquipmentUnlocked(color.ProductTemplate.Id))
			{
				SetColor(color);
				UpdateAvatar();
			}
			else if (color.ProductTemplate.GetExtensionData<ProductShopInfo>().MinLevel > _levelProvider.Level.Level)
			{
				_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("shop_level_required_text", "level",
					color.ProductTemplate.GetExtensionData<ProductShopInfo>().MinLevel.ToString()),
					Loca.Get("shop_level_required_title"), "icon_attention", null, false, null));
			}
			else
			{
				_avatarManager.UnlockEquipment(color);
			}
		}

		public void CancelColorSelection()
		{
			// Undoes every color tried since the picker opened.
			SetColor(_originalColor);
			UpdateAvatar();
			ColorPicker.SetActive(false);
		}

		/// <summary>
		/// Stores the product template id, not the GroupId, in the slot for the template's type.
		/// </summary>
		private void SetColor(IEquipmentTemplate color)
		{
			switch (color.Type)
			{
				case EquipmentType.Skin:
					_avatar.SkinId = color.ProductTemplate.Id;
					break;
				case EquipmentType.Hair:
					_avatar.HairId = color.ProductTemplate.Id;
					break;
				case EquipmentType.LowerClothes:
					_avatar.LowerClothId = color.ProductTemplate.Id;
					break;
				case EquipmentType.UpperClothes:
					_avatar.UpperClothId = color.ProductTemplate.Id;
					break;
				case EquipmentType.Headdress:
					_avatar.HeaddressId = color.ProductTemplate.Id;
					break;
				case EquipmentType.Shoes:
					_avatar.ShoeId = color.ProductTemplate.Id;
					break;
			}
		}

		public void ConfirmColorSelection()
		{
			// There is nothing to commit here, because chosen colors were already written to the
			// avatar.
			ColorPicker.SetActive(false);
		}

		public void FilterEquipment(EquipmentFilter filter)
		{
			FilterEquipment(filter.EquipmentType);
		}

		private void FilterEquipment(EquipmentType type)
		{
			// EquipmentGroupComparer lets Distinct keep only the first template of each GroupId.
			_equipmentListProvider.UpdateData (
				_avatarManager.Equipment.Where (e => e.Type == type).Distinct (new EquipmentGroupComparer ())
			);
			EquipmentList.UpdateDataProvider(_equipmentListProvider);
		}

		protected override void registerServices()
		{
			base.registerServices();
			_avatarManager = _serviceLocator.GetService<IAvatarManager>();
			_userManager = _serviceLocator.GetService<IUserManager>();
			_settings = _serviceLocator.GetService<ISettingsManager>();
			_levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
		}

		protected override void Init()
		{
			base.Init();

			// The providers are built on the first Init only and reused whenever the window opens
			// again.
			if (this._colorListProvider == null)
				this._colorListProvider = new SwipeListContentProvider<EquipmentViewModel, IEquipmentTemplate>(this.ColorList) {
					UpdateDelegate = this.UpdateColor,
					ResetDelegate = this.ResetColor
				};

			if (this._equipmentListProvider == null)
				this._equipmentListProvider = new SwipeListContentProvider<EquipmentGroupViewModel, IEquipmentTemplate>(this.EquipmentList) {
					UpdateDelegate = this.UpdateEquipment,
					ResetDelegate = this.ResetEquipment
				};

			PlayerName.text = _settings.Settings.UsernameValidated ? _userManager.User.Username : Loca.Get("$username");
			ColorPicker.SetActive(false);
			HairToggle.isOn = true;

			// This is the same object the manager holds, so these edits are what SaveChanges
			// sends.
			_avatar = _avatarManager.Avatar;
			GenderToggle.isOn = (_avatar.Gender == Gender.Male);

			UpdateAvatar();

			AddSubscribtionForCleanup(_bus.Subscribe<EquipmentUnlockedMessage>(this.OnEquipmentUnlocked));
		}

		protected override void LateInit()
		{
			base.LateInit();

			Hint.Config = new HintConfig("avatar_window", Loca.Get("avatar_window_hint"), null, false, HintPriority.Normal, 0);
			Hint.Refresh();
		}

		private void OnEquipmentUnlocked(EquipmentUnlockedMessage obj)
		{
			// The list is refreshed first so the new variant shows as owned, and then it is
			// equipped.
			UpdateColorList();
			SetColor(obj.Equipment);
			UpdateAvatar();
		}

		protected override void DeInit()
		{
			base.DeInit();

			AnimalSelection.Save();
		}

		private void UpdateAvatar()
		{
			// Builds a new preview entity on each change rather than updating the old one.
			AvatarView.GameEntity = UIGameEntityRenderer.CreateAvatar(_avatar);
		}

		public override void OnCloseClicked()
		{
			base.OnCloseClicked();
			// Edits are saved only on close.
			_avatarManager.SaveChanges();
		}

		private void UpdateEquipment(EquipmentGroupViewModel comp, IEquipmentTemplate data, int index)
		{
			comp.Equipment = data;
		}

		private void ResetEquipment(EquipmentGroupViewModel comp, int index)
		{
			comp.Equipment = null;
		}

		private void UpdateColor(EquipmentViewModel comp, IEquipmentTemplate data, int index)
		{
			comp.Equipment = data;
		}

		private void ResetColor(EquipmentViewModel comp, int index)
		{
			comp.Equipment = null;
		}
	}
}
