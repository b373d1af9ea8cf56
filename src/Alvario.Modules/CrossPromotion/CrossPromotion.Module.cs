//
// CrossPromotionModule.cs
//
// Description: Central that checks for User input and OpenCrossPromotion() and CloseCrossPromotion()
//

using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalsaNia.Quatatia.User.Messages;

using Alvario.Modules.Core;
using Alvario.Cache;

using UBHEnterpriseKit;


namespace Alvario.Modules.CrossPromotion
{
    /// <summary>
    /// Opens and closes the cross-promotion pop-up. On first use it also creates the pop-up and, if
    /// needed, an EventSystem. It owns the TextureCache and the user, game and refresh settings
    /// that menus reach through PopUp.CrossPromotionModule.
    /// </summary>
    public class CrossPromotionModule : ViewModelBehavior, IModule, ICrossPromotionModule
    {
		#region Members
		[SerializeField]
        protected GameObject EventSystemPrefab;
		/// <summary>
		/// Instantiated only on the first open; later opens reactivate the existing PopUpGO.
		/// </summary>
		[SerializeField]
		protected GameObject PopUpPrefab;
		
		public GameObject PopUpGO { get; set; }

		/// <summary>
		/// Valid only once OpenCrossPromotion has created PopUpGO; GetComponent runs on every
		/// access.
		/// </summary>
		public CrossPromotionPopUp PopUp
		{
			get { return PopUpGO.GetComponent<CrossPromotionPopUp>(); }
		}
 
		/// <summary>
		/// Defaults only: OnUserReceived replaces UserID when user data arrives, and Init replaces
		/// GameID with 104.
		/// </summary>
		public string UserID = "1";
        public int GameID = 82;
		/// <summary>
		/// Menus copy this into their SecondsUntilRefresh after each download; a menu fetches again
		/// only when its timer reaches zero or it holds no JSON yet.
		/// </summary>
		public float RefreshCooldownSeconds = 10f;
		
        /// <summary>
        /// Set in Awake from the component on this GameObject; menus read cached textures from it
        /// and add downloaded ones.
        /// </summary>
        public TextureCache TextureCache { get; set; }

		/// <summary>
		/// Fires when CrossPromotion is opened.
		/// </summary>
		public event Action OnOpenCrossPromotion;

		/// <summary>
		/// Fires when CrossPromotion is closed.
		/// </summary>
		public event Action OnCloseCrossPromotion;
		#endregion

        #region IModule interface
        /// <summary>
        /// Fires when the module gets registered in the ModuleManager.
        /// </summary>
        public void OnRegister() { }

        // Use this for initialization. Is called when the game is completely loaded.
        public void OnGameInitialized() { }

        /// <summary>
        /// Makes a cleanup of the used resources like subscriptions or object pools.
        /// </summary>
        public void Dispose() { }

        #endregion

        #region Module usage
		/// <summary>
		/// Opens the CrossPromotion window.
		/// </summary>
        public void OpenCrossPromotion()
        {
			// Listeners run before any setup, so they also fire when an existing pop-up is only
			// reactivated.
			if (OnOpenCrossPromotion != null) {
				OnOpenCrossPromotion();
			}
			
            // UI clicks need an EventSystem, so one is created as a child only when the scene has
            // none.
            if (FindObjectsOfType<EventSystem>().Length == 0)
            {
                GameObject instance = Instantiate(EventSystemPrefab, transform);
				instance.transform.localScale = Vector3.one;
            }

			if (PopUpGO == null)
			{
				PopUpGO = Instantiate(PopUpPrefab, transform);
				PopUpGO.transform.localScale = Vector3.one;
				// Instantiate has already run the pop-up's Awake, so MenuList is filled. The
				// module must be set before a menu is selected, because the download reads
				// RefreshCooldownSeconds and TextureCache through it.
				PopUp.CrossPromotionModule = this;
				if (PopUp.MenuList.Count > 0)
				{
					// Forces the first menu's index to differ from ActiveMenuID, so
					// _MenuButtonPressed does not skip it as already active.
					PopUp.ActiveMenuID = -1;
                    PopUp._MenuButtonPressed(PopUp.MenuList[0]);	
				}
			}
            else
            {
                // Later opens keep whichever menu was last shown.
                PopUpGO.gameObject.SetActive(true);
            }
        }

		/// <summary>
		/// Closes the CrossPromotion window.
		/// </summary>
        public void CloseCrossPromotion()
        {
			if (OnCloseCrossPromotion != null) {
				OnCloseCrossPromotion();
			}
			
            // Hidden rather than destroyed, so the next open reuses it.
            PopUp.gameObject.SetActive(false);
        }

        private void Update()
        {
            // Escape closes only while the pop-up is visible, but C opens it at any time.
            if (PopUpGO != null && PopUpGO.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape))
            {
                CloseCrossPromotion();
            }

            if (Input.GetKeyUp(KeyCode.C))
            {
                OpenCrossPromotion();
            }
        }
        #endregion

        #region CrossPromotionModule interface
		/// <summary>
		/// T is inferred as CrossPromotionModule. A second registration fails in Dictionary.Add and
		/// is only logged as a warning.
		/// </summary>
		protected override void Init() {
			base.Init();
			SetGameID(104);
			ModuleManager.RegisterModule(this);
		}

		protected override void registerServices() {
			base.registerServices();
			// Registered for cleanup so the subscription is released together with the other
			// services.
			AddSubscribtionForCleanup(_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived));
		}
		
		private void OnUserReceived(UserDataReceivedMessage obj) {
			SetUserID(obj.UserData.Id);
		}

		public virtual void SetUserID(string userID)
        {
            UserID = userID;
        }

        public virtual void SetGameID(int gameID)
        {
            GameID = gameID;
        }

        public virtual void SetRefreshCooldownSeconds(float seconds)
        {
            RefreshCooldownSeconds = seconds;
        }
        #endregion

        void Awake()
        {
            InitializeCache();
        }

        /// <summary>
        /// Needs a TextureCache component on the same GameObject. It loads the cache under this key
        /// and runs its cleanup before any menu reads from it.
        /// </summary>
        public void InitializeCache()
        {
            TextureCache = GetComponent<TextureCache>();
            TextureCache.LoadCache("CPT1531");
            TextureCache.CleanUpCache();
        }
    }
}
