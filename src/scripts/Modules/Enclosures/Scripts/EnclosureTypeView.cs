/*
 * Shows the icon and tooltip title for an EnclosureType. Setting the type looks up an icon named
 * "icon_category_" plus the lowercase enum name. The tooltip title is a localized string whose
 * "type" parameter is the localized name from "enclosure_type_" plus the same lowercase name. The
 * tooltip text is always empty.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
public class EnclosureTypeView : MonoBehaviour, ITextToolTipProvider
{
    

        public Image Icon;

        private EnclosureType _template;
        public EnclosureType EnclosureType
        {
            get { return _template; }
            set
            {
                _template = value;
                this.Refresh();
            }
        }

        private void Refresh()
        {
            // Enum.ToString gives the member name, and the number for a value that is not defined,
            // so new enum members need matching icon keys.
            Icon.sprite = IconUtils.GetIcon("icon_category_" + this.EnclosureType.ToString().ToLower());    
        }

    public string ToolTipText
    {
        get { return string.Empty; }
    }

    public string ToolTipTitle
    {
        // Uses two lookups: the inner one localizes the type name, and the outer one puts it into
        // the title template.
        get { return Loca.Get("tt_enclosure_type_title", "type", Loca.Get("enclosure_type_" + this.EnclosureType.ToString().ToLower())); }
    }
}
}
