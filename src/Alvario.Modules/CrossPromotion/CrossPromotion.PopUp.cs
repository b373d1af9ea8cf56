//
// CrossPromotion.PopUp.cs
//
// Description: Central class for handling all the Menus for CrossPromotion, works with inherited classes of the type CrossPromotionMenu
//

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;

using Alvario.Modules.Core;
using Alvario.Cache;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.User.Messages;

using UBHEnterpriseKit;

namespace Alvario.Modules.CrossPromotion
{
    /// <summary>
    /// Owns the menu tabs. It builds one button and one menu per prefab, switches the visible menu,
    /// resizes the layout when the orientation changes, counts down every menu's refresh timer and
    /// drives the loading circle.
    /// </summary>
    public class CrossPromotionPopUp : MonoBehaviour
    {
        #region Members
        public CrossPromotionModule CrossPromotionModule { get; set; }

        public GameObject menusPanel;
        public GameObject menuButtonsPanel;
        public GameObject HorizontalCenterPanel;

        /// <summary>
        /// Each prefab must hold a CrossPromotionMenu among its children; Awake moves that menu out
        /// of the button into menusPanel.
        /// </summary>
        public List<GameObject> MenuButtonPrefabList = new List<GameObject>();
        public List<CrossPromotionMenu> MenuList
        {
            get { return menuList; }
            set { menuList = value; }
        }

        /// <summary>
        /// Index the selection had before the last switch; it is used to interrupt that menu's
        /// refresh.
        /// </summary>
        public int PreviousMenuID = 0;

        public GameObject LoadingCircleBackgroundGO;
        public GameObject LoadingCircleRelativeTextGO;
        public GameObject LoadingCircleAbsoluteTextGO;

        /// <summary>
        /// Width and height swap between orientations; for the center panel only the width changes
        /// (800 vs 450).
        /// </summary>
        protected Vector2 landscapeCanvasSize = new Vector2(800.0f, 600.0f);
        protected Vector2 portraitCanvasSize = new Vector2(600.0f, 800.0f);
        protected Vector2 landscapeHorizontalCenterPanelSize = new Vector2(800.0f, 0.0f);
        protected Vector2 portraitHorizontalCenterPanelSize = new Vector2(450.0f, 0.0f);

        [SerializeField]
        protected List<CrossPromotionMenu> menuList = new List<CrossPromotionMenu>();
        /// <summary>
        /// Index into MenuList; -1 means no menu is selected.
        /// </summary>
        public int ActiveMenuID = -1;

        public string HomePageURL = "https://www.gamestudio.example/";
#endregion

        private void Awake()
        {
            foreach (GameObject subMenuPrefab in MenuButtonPrefabList)
			{
				GameObject instance = Instantiate(subMenuPrefab, menuButtonsPanel.transform);
				instance.transform.localScale = Vector3.one;
				// The menu is located before SetParent, because after that it is no longer under
				// the button instance.
				GameObject menu = instance.GetComponentInChildren<CrossPromotionMenu>().gameObject;
                menu.transform.SetParent(menusPanel.transform);
				menu.GetComponent<CrossPromotionMenu>().PopUp = this;
				// MenuList follows the order of MenuButtonPrefabList, and ActiveMenuID indexes
				// that order.
				MenuList.Add(menu.GetComponent<CrossPromotionMenu>());
			} 
        }

        private void Update()
        {
            if (OrientationHelper.HasOrientationChanged())
            {
                UpdateLayout();
            }

            // Hidden menus count down too, so a cooldown keeps running while another menu is
            // shown. With a cooldown of 10 at 60 fps, the timer drops to zero after about 600
            // frames.
            foreach (CrossPromotionMenu menu in MenuList)
            {
                if (menu.SecondsUntilRefresh > 0)
                    menu.SecondsUntilRefresh -= Time.deltaTime;
            }
        }

        public void UpdateLayout()
        {
            // If the helper reports neither orientation, no branch runs and the layout stays as it
            // was.
            if (OrientationHelper.IsLandscape)
            {
                GetComponent<CanvasScaler>().referenceResolution = landscapeCanvasSize; // Properly sets the canvas' dimensions, so the inspector doesn't change those dimensions depending on the last open scene
                HorizontalCenterPanel.GetComponent<RectTransform>().sizeDelta = landscapeHorizontalCenterPanelSize;
                foreach (CrossPromotionMenu menu in MenuList)
                {
                    menu.UpdateContainerLayout(true);
                }
            }
            else if (OrientationHelper.IsPortrait)
            {
                GetComponent<CanvasScaler>().referenceResolution = portraitCanvasSize; // Properly sets the canvas' dimensions, so the inspector doesn't change those dimensions depending on the last open scene
                HorizontalCenterPanel.GetComponent<RectTransform>().sizeDelta = portraitHorizontalCenterPanelSize;

                foreach (CrossPromotionMenu menu in MenuList)
                {
                    menu.UpdateContainerLayout(false);
                }
            }
        }

        #region OnClick Methods
        public void OpenHomePage()
        {
            Application.OpenURL(HomePageURL);
        }

        public void _AlvarioButtonPressed() 
        {
            OpenHomePage();
        }

        public void _CloseButtonPressed()
        {
            CrossPromotionModule.CloseCrossPromotion();
        }

		public void _MenuButtonPressed(CrossPromotionMenu newMenu)
		{
            // IndexOf gives -1 for a menu not in the list, so with ActiveMenuID at -1 such a call
            // does nothing.
            if (ActiveMenuID != MenuList.IndexOf(newMenu))
            {
                PreviousMenuID = ActiveMenuID;
                // The range check skips the -1 that is present before the first selection.
                if (PreviousMenuID >= 0 && PreviousMenuID < MenuList.Count)
                {
                    if (MenuList[PreviousMenuID].Refreshing)
                    {
                        //Setting the variable, will result in aborting the Refreshing process of that menu
                        MenuList[PreviousMenuID].MenuChangedWhileRefreshing = true;
                        // Clearing Refreshing lets UpdateContent start again when the user comes
                        // back. MenuChangedWhileRefreshing makes that menu's next DownloadJSONData
                        // reapply its held data if the cooldown has not run out.
                        MenuList[PreviousMenuID].Refreshing = false;
                    }
                }

                ActiveMenuID = MenuList.IndexOf(newMenu);
                // A value of 0 shows the loading background and 1 hides it again once the menus
                // are switched; a later download shows it anew.
                UpdateLoadingCircle(0, 0);										

                // Exactly one menu ends up active, and each menu's button shows its matching
                // active or inactive object.
                foreach (CrossPromotionMenu menu in menuList)
                {
                    if (menu == newMenu)
                        menu.SetMenuActive(true);
                    else
                        menu.SetMenuActive(false);
                }
                UpdateLoadingCircle(1, 0);

                if (ActiveMenuID >= 0 && ActiveMenuID < MenuList.Count)
                {
                    // Layout runs before content so the new menu's containers get the current cell
                    // size.
                    UpdateLayout();
                    MenuList[ActiveMenuID].UpdateContent();
                    MenuList[ActiveMenuID].Refreshing = true;
                }
            }
		}
        #endregion
        /// <summary>
        /// Values at or below 0 show the background and values at or above 1 hide it; values in
        /// between only change fillAmount.
        /// </summary>
        public void UpdateLoadingCircle(float percent, int bytesDownloaded)
        {
            if (percent <= 0)
            {
                LoadingCircleBackgroundGO.SetActive(true);
            }
            else if (percent >= 1)
            {
                LoadingCircleBackgroundGO.SetActive(false);   
            }
            LoadingCircleBackgroundGO.GetComponent<Image>().fillAmount = percent;
        }

        /// <summary>
        /// Uses steps of 1000. For example, 999 gives "999Byte", 1499 gives 1.499 which rounds to
        /// "1KB", and 2400000 gives "2MB".
        /// </summary>
        public string GetBytesWithMagnitude(int bytes)
        {
            if (bytes < 1000)
            {
                return bytes.ToString() + "Byte";
            }
            else if (bytes < 1000000)
            {
                return Mathf.Round(bytes / 1000.0f) + "KB";
            }
            else
            {
                 return Mathf.Round(bytes / 1000000.0f) + "MB";
            }
        }
    }

    // Needed for extracting the JSON data properly
    [System.Serializable]
    public abstract class JSONData { }

    /// <summary>
    /// ProcessJSONData wraps the received array as {"Items": ...} and fills Items with
    /// FromJsonOverwrite. JsonUtility does not serialize properties, so JSON only keeps the last
    /// wrapped text for the change check.
    /// </summary>
    [System.Serializable]
    public class JSONDataList
    {
        public List<JSONData> Items;
        public string JSON { get; set; }
    }
}
