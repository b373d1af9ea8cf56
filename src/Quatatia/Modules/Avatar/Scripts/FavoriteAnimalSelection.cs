/*
 * Lets the player pick a favourite avatar from the avatar ids that the settings manager supplies,
 * shown in a swipe list. OnAwake builds the list provider once and fills it. Init reads the stored
 * id and, one frame later, marks it on every list entry and scrolls to it. OnAvatarSelected only
 * changes the in-memory choice and pushes it to all entries so each can show whether it is the
 * current one. Nothing reaches the settings until Save runs.
 */
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using System.Collections;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Avatar.Scripts
{
    /// <summary>
    /// The selected id lives only in _selectedAvatarId. Every list entry gets a copy in
    /// CurrentAvatarId, and this copy is refreshed whenever the selection changes or an entry is
    /// rebound.
    /// </summary>
    public class FavoriteAnimalSelection : ViewModelBehavior
    {
        public SwipeListConfig SwipeListConfig;
        /// <summary>
        /// Binds string avatar ids to AvatarViewModel entries, using UpdateAvatar and ResetAvatar
        /// as its bind and clear callbacks.
        /// </summary>
        private SwipeListContentProvider<AvatarViewModel, string> _pageContentProvider;

        private string _selectedAvatarId;

        //Services
        private ISettingsManager _settingsManager;

        /// <summary>
        /// Updates every component the provider returns, so the previously highlighted entry also
        /// learns that it is no longer current.
        /// </summary>
        public void OnAvatarSelected(AvatarViewModel vm)
        {
            _selectedAvatarId = vm.Avatar;
            foreach (AvatarViewModel component in _pageContentProvider.GetComponents())
            {
                component.CurrentAvatarId = _selectedAvatarId;
            }
        }

        /// <summary>
        /// Writes the in-memory selection into the shared settings object and then saves that same
        /// object.
        /// </summary>
        public void Save()
        {
            _settingsManager.Settings.AvatarId = _selectedAvatarId;
            _settingsManager.SaveSettings(_settingsManager.Settings);
        }

        public override void OnAwake()
        {
            base.OnAwake();
            // Builds the provider only on the first awake, so the delegates and list configuration
            // are not set up twice.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<AvatarViewModel, string>(SwipeListConfig)
                {
                    UpdateDelegate = new SwipeListContentProvider<AvatarViewModel, string>.UpdateViewModel(UpdateAvatar),
                    ResetDelegate = new SwipeListContentProvider<AvatarViewModel, string>.ResetViewModel(ResetAvatar)
                };
            }
            // Uses _settingsManager, which registerServices assigns. That assignment must already
            // have happened when this runs.
            LoadAvatars();
        }

        protected override void registerServices()
        {
            base.registerServices();
            _settingsManager = _serviceLocator.GetService<ISettingsManager>();
        }

        protected override void Init()
        {
            base.Init();
            _selectedAvatarId = _settingsManager.Settings.AvatarId;

            // Uses a coroutine because the list entries may not exist yet when Init runs.
            StartCoroutine(SelectAvatar());
        }

        private IEnumerator SelectAvatar()
        {
            // Waits until the end of the frame so the list has created its entries before they are
            // marked.
            yield return new WaitForEndOfFrame();
            foreach (AvatarViewModel component in _pageContentProvider.GetComponents())
            {
                component.CurrentAvatarId = _selectedAvatarId;
            }
            // With an empty stored id nothing is preselected, so the list is not scrolled.
            if (_selectedAvatarId != string.Empty)
                _pageContentProvider.JumpToItem(FindData);
        }

        private void LoadAvatars()
        {
            _pageContentProvider.UpdateData(_settingsManager.GetAvatars());
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        /// <summary>
        /// Used by JumpToItem as its match test: an item matches when its id equals the current
        /// selection.
        /// </summary>
        public bool FindData(string data)
        {
            return data == _selectedAvatarId;
        }

        /// <summary>
        /// Runs when an entry is bound to a new id. It also copies the current selection so a
        /// rebound entry shows the right highlight.
        /// </summary>
        private void UpdateAvatar(AvatarViewModel vm, string data, int index)
        {
            vm.Avatar = data;
            vm.CurrentAvatarId = _selectedAvatarId;
        }

        private void ResetAvatar(AvatarViewModel vm, int index)
        {
            vm.Avatar = null;
        }
    }
}
