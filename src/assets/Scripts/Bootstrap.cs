/*
 * Starts the game as a Unity component. Awake builds the service manager, loads the config (in the
 * editor "config.local" wins over "config" when present), registers services and resource loaders
 * and loads the initial manifest; Start uses all of that, so it must come first. Start then wires
 * input and message handlers and runs the startup chain: an optional recache-date request, then
 * version validation, then login, then InitializeAll. After AllInitializedMessage, focus and pause
 * events drive the game's pause state. A terminate message sets an error flag that the next Update
 * turns into input reset and deinitialization, followed by a re-login through a popup button or a
 * one-frame coroutine.
 */
using Assets.Quatatia.Park;
using Assets.Quatatia.Park.Messages;
using GalsaNia.Code.Scripts.DebugView;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Scripts.Debug.Login;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Games.Zoo2;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cutscenes;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.LoginReward;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.WebServices;
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

public class Bootstrap : UnityEngine.MonoBehaviour, ICoroutineStarter
{
	/// <summary>
	/// Set from Application.version in Awake and passed to every ValidateVersion call.
	/// </summary>
	public static string GameVersion;

	/// <summary>
	/// Overwritten in Create with the config's CDN base URL.
	/// </summary>
	public static string ServerIp = string.Empty;

	public const string APPLE_ID = "YOUR_APPLE_APP_ID";

	public const string ANDROID_ID = "com.example.app";

	public const int ALVARIO_GAME_ID = 129;

	public UnityEngine.EventSystems.TouchInputModule TouchInput;

	public UnityEngine.EventSystems.StandaloneInputModule MouseInput;

	public UnityEngine.GameObject LoadingScreenOverlay;

	/// <summary>
	/// Fetched in Start; OnServerTimeout pauses its ticking while the server connection is down.
	/// </summary>
	private GalsaNia.Quatatia.Park.ParkSimulator _parkSimulator;

	private GalsaNia.Core.Service.ServiceManager _serviceLocator;

	private GalsaNia.Core.Messages.IMessageBus _eventBus;

	private GalsaNia.Core.Application.IUpdater _updater;

	private GalsaNia.Quatatia.Services.ILocalization _loca;

	private GalsaNia.Core.Resources.IManifestLoader _manifestLoader;

	private GalsaNia.Quatatia.Modules.LoginReward.ILoginRewardManager _loginReward;

	private WWWResourceLoader _wwwLoader;

	private GalsaNia.Quatatia.Games.Zoo2.ServiceConfig _config;

	/// <summary>
	/// Last pause state applied, so repeated focus and pause callbacks with the same value do
	/// nothing.
	/// </summary>
	private bool _paused;

	/// <summary>
	/// Unscaled time when the game last paused; on resume it is compared against
	/// "absent_message_time".
	/// </summary>
	private float _AbsentTime;

	/// <summary>
	/// PauseGame ignores every call until this is set, because _loginReward is only assigned at the
	/// same moment.
	/// </summary>
	private bool _allInitialized;

	/// <summary>
	/// Seconds since EpochTime was last refreshed.
	/// </summary>
	private float _deltaTimeTimer;

	/// <summary>
	/// Raised by OnTerminateGame and cleared by the next Update after it stops input and publishes
	/// deinitialization; while set it also blocks a second restart popup.
	/// </summary>
	private bool _error;

	/// <summary>
	/// True from the start of an error restart until OnTerminate finishes, so further terminate
	/// messages are ignored in between.
	/// </summary>
	private bool _attemptingRestart;

	private GalsaNia.Core.Resources.IResourceManager _resourceManager;

	/// <summary>
	/// Keeps a second welcome-back popup from opening before the first one's close callback runs.
	/// </summary>
	private bool _wbPopupClosed = true;

	private bool _deviceBackButtonPressed;

	/// <summary>
	/// True between ParkSwitchingMessage and ParkSwitchedMessage; low-memory warnings are dropped
	/// meanwhile.
	/// </summary>
	private bool _switching;

	public GalsaNia.Quatatia.Games.Zoo2.ServiceConfig Config
	{
		get
		{
			return this._config;
		}
	}

	private void Awake()
	{
		Bootstrap.GameVersion = Application.version;
		// Done in Awake so _serviceLocator and _config exist before Start, which reads both.
		this.Create();
	}

	private void Start()
	{
		Screen.sleepTimeout = -1;
		// Touches don't also arrive as simulated mouse events, and the touch module is forced
		// active while the mouse module is disabled.
		Input.simulateMouseWithTouches = false;
		this.MouseInput.forceModuleActive = false;
		this.TouchInput.enabled = true;
		this.TouchInput.forceModuleActive = true;
		this.TouchInput.ActivateModule();
		this.MouseInput.enabled = false;
		// The low-memory handler is only hooked on devices reporting at most 1024 MB of system
		// memory.
		if (SystemInfo.systemMemorySize <= 1024)
		{
			Application.lowMemory += new Application.LowMemoryCallback(this.OnLowMemory);
		}
		Application.targetFrameRate = 30;
		this._eventBus = this._serviceLocator.GetService<IMessageBus>(null);
		this._eventBus.Subscribe<UserLoggedInMessage>(new Action<UserLoggedInMessage>(this.OnLoggedIn));
		this._eventBus.Subscribe<TerminateGameMessage>(new Action<TerminateGameMessage>(this.OnTerminateGame));
		this._eventBus.Subscribe<AllInitializedMessage>(new Action<AllInitializedMessage>(this.OnAllInitialized));
		this._eventBus.Subscribe<ServerTimeOutMessage>(new Action<ServerTimeOutMessage>(this.OnServerTimeout));
		this._eventBus.Subscribe<GameVersionValidatedMessage>(new Action<GameVersionValidatedMessage>(this.OnGameVersionValidated));
		this._eventBus.Subscribe<ParkSwitchingMessage>((ParkSwitchingMessage m) => this._switching = true);
		this._eventBus.Subscribe<ParkSwitchedMessage>((ParkSwitchedMessage m) => this._switching = false);
		this._parkSimulator = this._serviceLocator.GetService<GalsaNia.Quatatia.Park.ParkSimulator>();
		UtilService service = this._serviceLocator.GetService<UtilService>();
		// Both the success and the error handler go on to ValidateVersion, so the version check
		// follows whether or not the recache date arrives.
		service.getLastRecacheDate.OnComplete += new Action<int>(this.getLastRecacheDate_OnComplete);
		service.getLastRecacheDate.OnError += new Action<WebError>(this.getLastRecacheDate_OnError);
		if (DBCache.Instance.CachingEnabled())
		{
			service.GetLastRecacheDate();
		}
		else
		{
			this._serviceLocator.GetService<ILoginManager>().ValidateVersion(Bootstrap.GameVersion);
		}
		this._eventBus.Publish<ShowLoadingScreenMessage>(new ShowLoadingScreenMessage(string.Empty, this));
		// With the debug login view shown, OnGameVersionValidated skips the automatic Login and
		// login comes from the view.
		if (this._config.Config.HasDebug && this._config.Config.Debug.ShowLogin)
		{
			LoginView loginView = base.gameObject.AddComponent<LoginView>();
			loginView.Init(this._config.Config);
		}
	}

	private void OnLowMemory()
	{
		if (this._switching)
		{
			return;
		}
		this._serviceLocator.GetService<IMessageBus>().Publish<MemoryWarningReceivedMessage>(new MemoryWarningReceivedMessage(this));
	}

	/// <summary>
	/// Shows the overlay and pauses simulation ticks while ConnectionEstablished is false; a later
	/// message with true reverses both.
	/// </summary>
	private void OnServerTimeout(ServerTimeOutMessage obj)
	{
		if (this.LoadingScreenOverlay != null)
		{
			this.LoadingScreenOverlay.SetActive(!obj.ConnectionEstablished);
		}
		this._parkSimulator.SimTickPaused = !obj.ConnectionEstablished;
	}

	private void getLastRecacheDate_OnComplete(int response)
	{
		// The cache key is stored before validation starts, so requests made after it use the
		// server's value.
		DBCache.Instance.CacheHandler.CacheVersionKey = response;
		this._serviceLocator.GetService<ILoginManager>().ValidateVersion(Bootstrap.GameVersion);
	}

	private void getLastRecacheDate_OnError(WebError error)
	{
		this._serviceLocator.GetService<ILoginManager>().ValidateVersion(Bootstrap.GameVersion);
	}

	/// <summary>
	/// A valid version logs in automatically unless the debug login view is active; an invalid one
	/// opens a popup whose only button quits the application.
	/// </summary>
	private void OnGameVersionValidated(GameVersionValidatedMessage msg)
	{
		if (msg.VersionValid)
		{
			if (!this._config.Config.HasDebug || !this._config.Config.Debug.ShowLogin)
			{
				this._serviceLocator.GetService<ILoginManager>().Login(null);
			}
			return;
		}
		this._eventBus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, new NotificationConfig(typeof(InvalidGameVersionNotification), new NotificationButton[]
		{
			new NotificationButton("OK", delegate(INotification _)
			{
				Application.Quit();
			}, NotificationButtonType.Standard)
		}, new ErrorNotificationData
		{
			Content = "Update available. The installed version is no longer supported. Please make sure, that you are using the latest version of the game.",
			Title = "Info"
		})));
	}

	/// <summary>
	/// Virtual so a subclass can supply its own config object; Create calls it once, before
	/// LoadConfig.
	/// </summary>
	protected virtual ServiceConfig CreateServiceConfig()
	{
		return new ServiceConfig();
	}

	protected virtual void Create()
	{
		this.RegisterForErrors();
		TextAsset localConfigAsset = Resources.Load<TextAsset>("config.local");
		// In the editor the local config is used when it exists; outside the editor "config" is
		// always loaded.
		TextAsset configAsset = (!Application.isEditor || !(localConfigAsset != null)) ? Resources.Load<TextAsset>("config") : localConfigAsset;
		this._config = this.CreateServiceConfig();
		this._config.LoadConfig(configAsset.text);
		Bootstrap.ServerIp = this._config.Config.Cdn.BaseURL;
		if (UnityEngine.Debug.isDebugBuild)
		{
			Debugging debugging = base.gameObject.AddComponent<Debugging>();
			if (this._config.Config.HasDebug)
			{
				debugging.ExtendedInfo = this._config.Config.Debug.Extended;
			}
		}
		// Debugging is added only in debug builds, while DebugView is also added for tester
		// versions.
		if (UnityEngine.Debug.isDebugBuild || (this._config.Config.HasDebug && this._config.Config.Debug.TesterVersion))
		{
			base.gameObject.AddComponent<DebugView>();
		}
		this._serviceLocator = new GalsaNia.Core.Service.ServiceManager();
		// Other code, including RegisterResourceLoaders, resolves through ServiceLocator.Instance,
		// so it is pointed at this manager before anything is loaded.
		ServiceLocator.Instance = this._serviceLocator;
		// Subscribed before LoadServices so services activated during loading go through
		// ServiceLocator_Activated and receive config, updater and initializer registration.
		this._serviceLocator.Activated += new Action<object>(this.ServiceLocator_Activated);
		// Scene components are registered as ready-made instances; the singletons use the object
		// FindObjectOfType returns.
		this._serviceLocator.RegisterInstance<IWebMessageQueue>("WebMessageQueue", base.GetComponent<UniWebMessageQueue>());
		this._serviceLocator.RegisterInstance<ICoroutineStarter>(null, this);
		this._serviceLocator.RegisterSingleton<INavigator, Navigator>(null, UnityEngine.Object.FindObjectOfType<Navigator>());
		this._serviceLocator.RegisterSingleton<DragDropManager, DragDropManager>(null, UnityEngine.Object.FindObjectOfType<DragDropManager>());
		this._serviceLocator.RegisterSingleton<ICutsceneManager, CutsceneComponent>(null, UnityEngine.Object.FindObjectOfType<CutsceneComponent>());
		this._config.ConfigureServiceLocator(this._serviceLocator);
		this._config.RegisterManifestLoaders(this._serviceLocator);
		this._serviceLocator.LoadServices();
		this._updater = this._serviceLocator.GetService<IUpdater>();
		this._loca = this._serviceLocator.GetService<ILocalization>();
		this._manifestLoader = this._serviceLocator.GetService<IManifestLoader>();
		// Depends on _manifestLoader, which is assigned just above, and must run before
		// LoadInitManifest hands the manifest to it.
		this.RegisterResourceLoaders(this._serviceLocator);
		this.LoadInitManifest();
	}

	/// <summary>
	/// One WWWResourceLoader serves both as the manifest loader "assetBundles" and the resource
	/// loader "cdn", and is configured with the same config. Type handlers are keyed by name; the
	/// manifest loader itself is cast to IResourceTypeHandler for "manifest".
	/// </summary>
	private void RegisterResourceLoaders(IServiceLocator locator)
	{
		this._resourceManager = this._serviceLocator.GetService<IResourceManager>();
		this._wwwLoader = base.GetComponent<WWWResourceLoader>();
		this._manifestLoader.AddLoader("assetBundles", this._wwwLoader);
		this._wwwLoader.Configure(this._config);
		this._resourceManager.AddResourceLoader("resources", base.GetComponent<ResourcesResourceLoader>());
		this._resourceManager.AddResourceLoader("allresources", base.GetComponent<AllResourcesResourceLoader>());
		this._resourceManager.AddResourceLoader("cdn", this._wwwLoader);
		this._resourceManager.AddResourceTypeHandler("sound", new SoundResourceTypeHandler(ServiceLocator.Instance.GetService<SoundRepository>()));
		this._resourceManager.AddResourceTypeHandler("manifest", (IResourceTypeHandler)this._manifestLoader);
		this._resourceManager.AddResourceTypeHandler("prefab", new PrefabTypeHandler(ServiceLocator.Instance.GetService<PrefabRepository>()));
		this._resourceManager.AddResourceTypeHandler("animations", locator.GetService<AnimationRepository>());
		this._resourceManager.AddResourceTypeHandler("texture", new TextureTypeHandler(ServiceLocator.Instance.GetService<TextureRepository>()));
	}

	/// <summary>
	/// Loads the bundled "manifest_all" text; OnTerminate calls it again when a restart happens
	/// before preloading finished.
	/// </summary>
	private void LoadInitManifest()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("manifest_all");
		this._manifestLoader.LoadManifest(textAsset.text);
	}

	/// <summary>
	/// Each of the four interface checks is independent, so an object implementing several of them
	/// receives each matching treatment in this order.
	/// </summary>
	private void ServiceLocator_Activated(object obj)
	{
		IConfigurable configurable = obj as IConfigurable;
		IUpdatable updatable = obj as IUpdatable;
		IInitializable initializable = obj as IInitializable;
		ITemplateRequester templateRequester = obj as ITemplateRequester;
		if (configurable != null)
		{
			configurable.Configure(this._config);
		}
		if (updatable != null)
		{
			updatable.SetUpdater(this._serviceLocator.GetService<IUpdater>());
		}
		if (initializable != null)
		{
			this._serviceLocator.GetService<IInitializer>().RegisterInitializable(initializable, 0);
		}
		if (templateRequester != null)
		{
			this._serviceLocator.GetService<ITemplateManager>().RegisterTemplateProvider(templateRequester);
		}
	}

	/// <summary>
	/// Removes the debug login view if present, then starts initializing every registered
	/// initializable.
	/// </summary>
	private void OnLoggedIn(UserLoggedInMessage message)
	{
		LoginView component = base.gameObject.GetComponent<LoginView>();
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
		this._serviceLocator.GetService<IInitializer>().InitializeAll();
	}

	private void OnTerminateGame(TerminateGameMessage message)
	{
		// A communication timeout always shows a retry popup, without setting _error or
		// _attemptingRestart, so it can repeat; other errors go through the guarded restart below.
		if (message.ErrorType == TerminateError.CriticalCommunicationTimeout)
		{
			this._eventBus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, new NotificationConfig(typeof(ErrorNotification), new NotificationButton[]
			{
				new NotificationButton("Try Again", new NotificationButton.NotificationDelegate(this.OnRetryConnection), NotificationButtonType.Standard)
			}, new ErrorNotificationData
			{
				Content = "No connection to server. Check if there is an active connection to the internet and try again.",
				Title = "Time out",
				Icon = "icon_attention"
			})));
		}
		else if (!this._attemptingRestart && !this._error)
		{
			this._attemptingRestart = true;
			string content = this._loca.GetString("error_main_global_error_text", new string[0]);
			string title = this._loca.GetString("general_error", new string[0]);
			string icon = "icon_attention";
			string text = this._loca.GetString("button_reload_game", new string[0]);
			// A GetString result equal to its key is treated as a missing translation and replaced
			// with an English fallback.
			if (text == "button_reload_game")
			{
				text = "Restart";
			}
			switch (message.ErrorType)
			{
			case TerminateError.CriticalCommunicationTimeout:
				content = this._loca.GetString("error_communication_timeout", new string[0]);
				if (content == "error_communication_timeout")
				{
					content = "No connection to server. Check if there is an active connection to the internet and try again.";
				}
				title = this._loca.GetString("communication_error", new string[0]);
				if (title == "communication_error")
				{
					title = "Connection problems";
				}
				icon = "icon_attention";
				break;
			case TerminateError.ForceRestart:
				content = this._loca.GetString("popup_app_restart_requested_content", new string[0]);
				title = this._loca.GetString("popup_app_restart_requested_title", new string[0]);
				break;
			}
			// Error code -1 and -2 replace the content with their own texts, and any server
			// message is appended after a blank line.
			if (message.Error != null)
			{
				if (message.Error.code == -1)
				{
					content = this._loca.GetString("error_duplicate_login", new string[0]);
				}
				else if (message.Error.code == -2)
				{
					content = this._loca.GetString("error_no_longer_logged_in", new string[0]);
				}
				if (message.Error.message != null)
				{
					content = content + "\n\n" + message.Error.message;
				}
			}
			// Update sees this flag on its next run and resets input and deinitializes the
			// application.
			this._error = true;
			this._eventBus.Publish<CloseCurrentPopupMessage>(new CloseCurrentPopupMessage(this, true));
			this._eventBus.Publish<ShowLoadingScreenMessage>(new ShowLoadingScreenMessage(string.Empty, this));
			if (message.ShowPopup)
			{
				this._eventBus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, new NotificationConfig(typeof(ErrorNotification), new NotificationButton[]
				{
					new NotificationButton(text, new NotificationButton.NotificationDelegate(this.OnTerminate), NotificationButtonType.Standard)
				}, new ErrorNotificationData
				{
					Content = content,
					Title = title,
					Icon = icon
				})));
			}
			else
			{
				// The one-frame wait means Update has handled _error before OnTerminate starts the
				// new login.
				this.StartCoroutine("WaitAndTerminate");
			}
		}
	}

	private void OnRetryConnection(INotification notification)
	{
		// Retrying only resets the remote request queue's retry count; no restart takes place.
		this._serviceLocator.GetService<IRemoteServices>().ResetQueueTries();
	}

	private IEnumerator WaitAndTerminate()
	{
		yield return null;
		this.OnTerminate(null);
		yield break;
	}

	private void OnTerminate(INotification notification)
	{
		GC.Collect();
		this._serviceLocator.GetService<ErrorLogger>().ResetErrorCount();
		// With preloading done, a re-login is enough; otherwise the full login runs and the
		// initial manifest is loaded again.
		if (this._resourceManager != null && this._resourceManager.IsPreloadDone)
		{
			this._serviceLocator.GetService<ILoginManager>().ReLogin();
		}
		else
		{
			this._serviceLocator.GetService<ILoginManager>().Login(null);
			this.LoadInitManifest();
		}
		// Cleared last so terminate messages are handled again once the restart has been started.
		this._attemptingRestart = false;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		this._deltaTimeTimer += deltaTime;
		// The timer resets to zero instead of subtracting one second, so leftover time is dropped:
		// frames of 0.6 s and 0.5 s reach 1.1, refresh, and restart from 0.
		if (this._deltaTimeTimer >= 1f)
		{
			EpochTime.UpdateNow();
			this._deltaTimeTimer = 0f;
		}
		if (this._updater != null)
		{
			this._updater.Update(deltaTime);
		}
		if (this._error)
		{
			// Runs once per error: the flag is cleared right after deinitialization is published.
			ServiceLocator.Instance.GetService<IInputManager>().StopInputMode(InputModeStop.InputReset);
			this._eventBus.Publish<DeInitializeApplicationMessage>(new DeInitializeApplicationMessage(this));
			this._error = false;
		}
	}

	/// <summary>
	/// Caches the login reward manager and enables PauseGame, which calls it on every transition.
	/// </summary>
	private void OnAllInitialized(AllInitializedMessage msg)
	{
		this._loginReward = this._serviceLocator.GetService<ILoginRewardManager>();
		this._allInitialized = true;
	}

	private void OnApplicationFocus(bool focused)
	{
		// Losing focus and pausing both lead to PauseGame; when both fire, the _paused check lets
		// only the first take effect.
		this.PauseGame(!focused);
	}

	private void OnApplicationPause(bool pause)
	{
		this.PauseGame(pause);
	}

	private void PauseGame(bool pause)
	{
		if (this._paused == pause || !this._allInitialized)
		{
			return;
		}
		this._paused = pause;
		// Called on both transitions, pausing and resuming.
		this._loginReward.UpdateNotificationsAndNotifyServer();
		if (!pause)
		{
			Time.timeScale = 1f;
			if (this._eventBus != null)
			{
				// The welcome-back popup appears only without a pending error or restart, with no
				// earlier one still open, and after a long enough absence: with a threshold of
				// 120, pausing at 100 s and resuming at 400 s gives 300 > 120.
				if (!this._error && !this._attemptingRestart && this._wbPopupClosed && Time.unscaledTime - this._AbsentTime > Const.Get("absent_message_time"))
				{
					this._eventBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("welcome_back_popup_content", new string[0]), Loca.Get("welcome_back_popup_title", new string[0]), "icon_bestaetigen", null, true, new NotificationButton.NotificationDelegate(this.OnWelcomeBackClosed)));
					this._wbPopupClosed = false;
				}
				this._eventBus.Publish<GameResumedMessage>(new GameResumedMessage(this));
			}
		}
		else
		{
			// A time scale of zero stops scaled time; _AbsentTime uses unscaled time, so it keeps
			// counting.
			Time.timeScale = 0f;
			this._AbsentTime = Time.unscaledTime;
			if (this._eventBus != null)
			{
				this._eventBus.Publish<GamePausedMessage>(new GamePausedMessage(this));
			}
		}
	}

	private void OnWelcomeBackClosed(INotification not)
	{
		this._wbPopupClosed = true;
	}

	/// <summary>
	/// ICoroutineStarter members forward to MonoBehaviour; Create registers this component as the
	/// ICoroutineStarter service.
	/// </summary>
	public UnityEngine.Coroutine StartCoroutine(IEnumerator coroutine)
	{
		return base.StartCoroutine(coroutine);
	}

	public void StopCoroutine(IEnumerator coroutine)
	{
		base.StopCoroutine(coroutine);
	}

	public void StopCoroutine(UnityEngine.Coroutine coroutine)
	{
		base.StopCoroutine(coroutine);
	}

	private void RegisterForErrors()
	{
		Application.logMessageReceived += new Application.LogCallback(this.HandleLog);
	}

	private void HandleLog(string log, string stackTrace, LogType type)
	{
		// Only errors and exceptions are forwarded; when Unity supplies no stack trace, the
		// current call stack is captured instead.
		if (type == LogType.Error || type == LogType.Exception)
		{
			string message = log + " " + ((stackTrace != null && !(stackTrace == string.Empty)) ? stackTrace : new StackTrace().ToString());
			this._serviceLocator.GetService<ErrorLogger>().LogError(type, message);
		}
	}
}
