/*
 * Shows one avatar choice. Setting Avatar switches between the active and empty visuals, loads the
 * icon for that id and shows the selection marker when the id equals CurrentAvatarId. A click is
 * passed up the hierarchy as OnAvatarSelected with this view as the argument, so a parent list can
 * react.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class AvatarViewModel : ViewModelBehavior
    {
        public GameObject StateActive;
        public GameObject StateEmpty;
        public Image AvatarImage;

        public Image Selection;


        private string _currentId;
        public string CurrentAvatarId
        {
            get
            {
                return _currentId;
            }
            set
            {
                _currentId = value;
                // Selection has no null check here or in Refresh, unlike the other views, so it
                // has to be assigned.
                Selection.gameObject.SetActive(_currentId == Avatar);
            }
        }

        private string _avatar;
        public virtual string Avatar
        {
            get
            {
                return _avatar;
            }
            set
            {
                _avatar = value;

                Refresh();
            }
        }

        protected virtual void Refresh()
        {
            // Only null counts as no avatar; each optional view is null-checked, so a prefab may
            // leave it out.
            if (_avatar == null)
            {
                if (StateActive != null)
                {
                    StateActive.SetActive(false);
                }
                if (StateEmpty != null)
                {
                    StateEmpty.SetActive(true);
                }
            }
            else
            {
                if (StateEmpty != null)
                {
                    StateEmpty.SetActive(false);
                }

                if (StateActive != null)
                {
                    StateActive.SetActive(true);
                }
                if (AvatarImage != null)
                {
                    AvatarImage.sprite = IconUtils.GetIcon(Avatar);
                }
                Selection.gameObject.SetActive(_currentId == Avatar);
            }
        }

        public void OnClick()
        {
            // SendMessageUpwards calls OnAvatarSelected on components of this object and of each
            // of its ancestors.
            SendMessageUpwards("OnAvatarSelected", this);
        }
    }
}
