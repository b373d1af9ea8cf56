/*
 * Keeps a list of preview items in step with IPopupPreviewManager. Init builds the ListProvider
 * and binds each item through UpdateItem to PopupPreviewViewModel.SetData. It then subscribes to
 * PopupPreviewsChangedMessage and fills the list, and every change message rebuilds the list from
 * GetPreviews.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    public class PopupPreviewWidget : ViewModelBehavior
    {
        public global::GalsaNia.Quatatia.Helper.ListConfig Config;
        private ListProvider<IPopupPreview, PopupPreviewViewModel> _listProvider;
        private IPopupPreviewManager _previewManager;

        protected override void registerServices()
        {
            base.registerServices();
            _previewManager = _serviceLocator.GetService<IPopupPreviewManager>();
        }

        protected override void Init()
        {
            base.Init();

            // The provider is created only once, so a repeated Init reuses it and does not build a
            // second list.
            if (_listProvider == null)
            {
                _listProvider = new ListProvider<IPopupPreview, PopupPreviewViewModel>(Config);
                _listProvider.UpdateDelegate = UpdateItem;
            }

            AddSubscribtionForCleanup(_bus.Subscribe<PopupPreviewsChangedMessage>(OnChanged));
            RefreshList();
        }

        private void OnChanged(PopupPreviewsChangedMessage msg)
        {
            RefreshList();
        }

        private void RefreshList()
        {
            _listProvider.UpdateData(_previewManager.GetPreviews());
        }

        private void UpdateItem(PopupPreviewViewModel comp, IPopupPreview data)
        {
            comp.SetData(data);
        }
    }
}
