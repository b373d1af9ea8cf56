/*
 * Shows one friend suggestion as a name, a level and an avatar, and lets the player send an invite
 * from it. Assigning FriendSuggestion stores the data and redraws the view at once. OnAwake also
 * redraws, so a view with no data starts hidden. The tooltip and drag interfaces read from the
 * same stored data, but MayDrag always refuses a drag.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendSuggestionViewModel : ViewModelBehavior, IDragObjectDataProvider, ITextToolTipProvider
    {
        public Text FriendName;
        public Text FriendLevel;
        public Image UserAvatar;

        private VOFriendSuggestion _vo;

        public string ToolTipText
        {
            get { return _vo.Name; }
        }

        public string ToolTipTitle
        {
            get { return string.Empty; }
        }

        public Sprite Sprite
        {
            get
            {
                // When the suggestion has no avatar id (null or empty), the fallback icon key
                // "icon_card_dummy" is used. Refresh applies the same rule to UserAvatar.
                return IconUtils.GetIcon(!string.IsNullOrEmpty(_vo.Settings.AvatarId)
                            ? _vo.Settings.AvatarId
                            : "icon_card_dummy");
            }
        }

        public object DragSource
        {
            get { return this; }
        }

        public Transform DragObjectPosition
        {
            get { return gameObject.transform; }
        }

        public DragDropControle DragControle
        {
            get { return new DragDropControle(this); }
        }

        public DragCursorType DragCursorType
        {
            get { return DragCursorType.Default; }
        }

        public bool MayDrag
        {
            // The drag members are filled in for the interface, but this constant turns dragging
            // off for every suggestion.
            get { return false; }
        }

        public VOFriendSuggestion FriendSuggestion
        {
            set
            {
                _vo = value;
                // Setting a value, including null, always redraws, so callers never need to call
                // Refresh themselves.
                Refresh();
            }
            get { return _vo; }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            Refresh();
        }

        public void OnClick()
        {
            // Unity calls an InviteFriend method on every component of this GameObject and of its
            // parents, and passes this view model. The handling window can therefore read
            // FriendSuggestion from the argument.
            SendMessageUpwards("InviteFriend", this);
        }

        private void Refresh()
        {
            // With no data the whole GameObject is deactivated and no text fields are touched. A
            // later assignment reactivates it.
            if (FriendSuggestion == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // Each UI reference is optional. A prefab that leaves out a field simply skips that
            // part.
            if (FriendName != null)
            {
                FriendName.text = _vo.Name;
            }

            if (FriendLevel != null)
            {
                FriendLevel.text = _vo.Level.ToString();
            }

            if (UserAvatar != null)
            {
                UserAvatar.sprite = IconUtils.GetIcon(!string.IsNullOrEmpty(_vo.Settings.AvatarId)
                            ? _vo.Settings.AvatarId
                            : "icon_card_dummy");
            }
        }
    }
}
