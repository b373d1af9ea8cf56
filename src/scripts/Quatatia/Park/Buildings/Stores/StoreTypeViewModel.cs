/*
 * Shows the icon for one store type and gives a localized tooltip title for it. SetData stores the
 * nullable type and refreshes. A null type hides the whole game object, and any other value
 * activates it and loads the icon named after the lowercased type.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;
using System;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Park.Buildings.Stores
{
    public class StoreTypeViewModel : ViewModelBehavior, ITextToolTipProvider
    {
        public Image Icon;

        private StoreType? _storeType;

        public string ToolTipText
        {
            get { return string.Empty; }
        }

        public string ToolTipTitle
        {
            // Reads _storeType.Value, so it needs a type to be set; Refresh shows the object only
            // in that case.
            get { return Loca.Get("tt_store_type_" + _storeType.Value.ToString().ToLower() + "_title"); }
        }

        public void SetData(StoreType? storeType)
        {
            _storeType = storeType;
            Refresh();
        }

        private void Refresh()
        {
            if (_storeType == null || !_storeType.HasValue)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // The Icon field may be left unassigned; then only the active state changes.
            if (Icon != null)
            {
                Icon.sprite = IconUtils.GetIcon("icon_store_type_" + _storeType.Value.ToString().ToLower());
            }
        }
    }
}
