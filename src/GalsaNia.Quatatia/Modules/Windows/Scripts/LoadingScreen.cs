/*
 * Drives the loading screen from message-bus events. ShowLoadingScreenMessage shows it, the label
 * reports load progress, and hiding waits until initialization is done. A hide request sets
 * _doHide but only completes once AllInitializedMessage has arrived, no instance switch is running
 * and no intro is playing. It then either shows a start prompt or runs the fade-out routine
 * directly. Users whose tutorial is unfinished see the intro first, and OnIntroFinished or
 * StartGame resume the hide.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    public class LoadingScreen : MonoBehaviour
    {
        public int DotCount = 3;
        public float DotDelay;
        public Text Label;
        public ScreenFader ScreenFader;
        public LoadingScreenTips LoadingScreenTips;
        public Image LoadingImage;
        public LoadingIntro IntroManager;
        public GameObject SkipButton;
        public Image LoadingIcon;
        public Text SupportIdText;
        private bool _showingIntro;
        private bool _allInitialized;
        /// <summary>
        /// Records that a hide was requested, so OnAllInitialized can finish it later; it also ends
        /// the DisplayDots loop.
        /// </summary>
        private bool _doHide;
        private bool _gameStart = true;
        private IMessageBus _bus;
        private IInstanceManager _instanceManager;
        private ISoundManager _soundManager;
        private IMusicManager _musicManager;
        /// <summary>
        /// When set, OnHide skips the start prompt and fades out at once; StartGame sets it, and so
        /// does arriving user data with the tutorial unfinished.
        /// </summary>
        private bool _skipPlayButton;
        private bool _hideDots;
        private bool _locaLoaded;
        private ILoginManager _loginManager;

        [Header("Camera & Clouds")]
        public Animation CameraAnimation;
        public Animator CloudAnimator;
        /// <summary>
        /// Hash of the cloud animator's "active" parameter, computed once so it is not looked up by
        /// string on every use.
        /// </summary>
        private readonly int _cloudAnimatorActive = Animator.StringToHash("active");
        /// <summary>
        /// Keys of loading steps still in progress, in start order; the label shows the last one.
        /// </summary>
        private List<string> _loadingMessages = new List<string>();

        void Awake()
        {
            var serviceLocator = ServiceLocator.Instance;
            _bus = serviceLocator.GetService<IMessageBus>();
            _instanceManager = serviceLocator.GetService<IInstanceManager>();
            _soundManager = serviceLocator.GetService<ISoundManager>();
            _musicManager = serviceLocator.GetService<IMusicManager>();
            _loginManager = serviceLocator.GetService<ILoginManager>();

            _bus.Subscribe<AllInitializedMessage>(OnAllInitialized);
            _bus.Subscribe<DeInitializeApplicationMessage>(OnDeinitialized);
            _bus.Subscribe<ShowLoadingScreenMessage>(OnShow);
            _bus.Subscribe<HideLoadingScreenMessage>(OnHide);
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
            _bus.Subscribe<LocaLoadedMessage>(OnLocaLoaded);
            _bus.Subscribe<UpdateLoadingScreenMessage>(OnUpdateLoadingScreen);


            _musicManager.SetSoundLoop("music_ladescreen", 0.17f, true);

            _skipPlayButton = false;
            // Loading music starts and the object hides itself; OnShow, reached through the
            // subscriptions above, is what activates it again.
            gameObject.SetActive(false);
        }

        private void OnUpdateLoadingScreen(UpdateLoadingScreenMessage obj)
        {
            // Progress updates are ignored once everything is initialized, so late ones cannot
            // overwrite the start prompt text.
            if (_allInitialized)
            {
                return;
            }

            if (!obj.Finished)
            {
                _loadingMessages.Add(obj.Message);
            }
            else
            {
                // List.Remove drops only the first matching key, so a step reported twice must
                // finish twice. Example: starting a then b shows the prefix plus b's text;
                // finishing b falls back to a.
                _loadingMessages.Remove(obj.Message);
            }

            // Until the preloaded localization has this key, the label falls back to a plain
            // English text.
            if (_loginManager.GetPreloadedLoca("game_module_load_park") != null)
            {
                if (_loadingMessages.Count > 0)
                {
                    Label.text = _loginManager.GetPreloadedLoca("game_module_load_park") + " " + _loginManager.GetPreloadedLoca(_loadingMessages[_loadingMessages.Count - 1]);
                }
                else
                {
                    Label.text = _loginManager.GetPreloadedLoca("game_module_load_park");
                }
            }
            else
            {
                Label.text = "Loading..";
            }
        }

        private void OnLocaLoaded(LocaLoadedMessage obj)
        {
            _locaLoaded = true;
            // After this the label holds the translated loading text, and DisplayDots keeps
            // appending dots to it.
            Label.text = Loca.Get("game_module_load_park");
        }

        void Start()
        {
            // The dot animation starts on first activation, which happens in OnShow because Awake
            // deactivated the object.
            StartCoroutine(DisplayDots());
        }

        public void StartGame()
        {
            // The intro flag is cleared and _skipPlayButton set before OnHide, so the hide goes
            // straight to HideScreenRoutine instead of showing the start prompt again.
            _showingIntro = false;
            _skipPlayButton = true;

            OnHide(null);
            IntroManager.FinishIntro();
        }

        public void OnIntroFinished()
        {
            // Clearing the flag first lets the OnHide below pass its intro check; if
            // initialization is not finished, OnAllInitialized completes the hide later.
            _showingIntro = false;

            _musicManager.SetSoundLoop(SoundList.BG_GAME, 0.5f);

            OnHide(null);
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            SupportIdText.text = "Support ID: " + msg.UserData.SupportId;

            // For unfinished tutorials the intro plays, and _showingIntro blocks every hide until
            // OnIntroFinished or StartGame clears it.
            if (!msg.UserData.TutorialFinished)
            {
                _showingIntro = true;
                _skipPlayButton = true;

                _musicManager.SetSoundLoop("wondrous_tale", 0.5f, true);

                IntroManager.ShowIntro();
            }
        }

        private void OnAllInitialized(AllInitializedMessage message)
        {
            _allInitialized = true;

            // Completes a hide that was requested before initialization finished.
            if (_doHide)
            {
                OnHide(null);
            }
        }

        private void OnDeinitialized(DeInitializeApplicationMessage obj)
        {
            // Clearing the flag makes later hide requests wait again and lets progress updates
            // change the label once more.
            _allInitialized = false;
        }

        private IEnumerator DisplayDots()
        {
            int delay = 0;
            // The loop stops when the object becomes inactive or a hide is requested.
            while (gameObject.activeInHierarchy && !_doHide)
            {
                // Trailing dots and spaces are trimmed before new ones are added, keeping the
                // width fixed. With DotCount 3, delay cycles 0,1,2,3,0, giving "Text   ", "Text.
                // ", "Text.. ", "Text..." and back. A text ending in its own dots, such as
                // "Loading..", loses them on the first pass.
                Label.text = Label.text.TrimEnd(' ', '.') + new string('.', delay) +
                            new string(' ', DotCount - delay);
                if (delay < DotCount)
                {
                    delay++;
                }
                else
                {
                    delay = 0;
                }

                yield return new WaitForSeconds(DotDelay);
            }
        }

        private void OnHide(HideLoadingScreenMessage obj)
        {
            _doHide = true;

            // All three conditions must hold; otherwise _doHide stays set and a later
            // OnAllInitialized, OnIntroFinished or StartGame retries.
            if (_allInitialized && !_instanceManager.Switching && !_showingIntro)
            {
                // Without _skipPlayButton the screen stays up: the ready sound plays, SkipButton
                // appears with the start text, and the loading icon is hidden.
                if (!_skipPlayButton)
                {
                    _soundManager.PlaySound("losgehts_ready");
                    SkipButton.gameObject.SetActive(true);
                    Label.text = Loca.Get("start_game");
                    LoadingIcon.gameObject.SetActive(false);
                }
                else
                {
                    StartCoroutine(HideScreenRoutine());
                }
            }
        }

        private IEnumerator HideScreenRoutine()
        {
            // The camera is reset before the reveal and again after the wait, once the animations
            // have run.
            _bus.Publish(new ResetCameraMessage(this));
            float waitTime = 1.5f;
            if (_gameStart)
            {
                if (CloudAnimator != null)
                {
                    CloudAnimator.SetBool(_cloudAnimatorActive, true);
                }

                if (CameraAnimation != null)
                {
                    // The wait is 1.5 s by default, or the camera clip's length when a camera
                    // animation plays; clouds and camera only animate while _gameStart is set.
                    waitTime = CameraAnimation.clip.length;
                    CameraAnimation.Play();
                }
            }

            ScreenFader.FadeToClear();
            _musicManager.SetSoundLoop(SoundList.BG_GAME, 0.5f);
            _musicManager.SetAtmoLoop("atmo_zoo_no_visitors", 0.5f);
            // The fade and music start first, and 0.1 s later the loading widgets are hidden.
            yield return new WaitForSeconds(0.1f);
            LoadingIcon.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(false);
            LoadingImage.gameObject.SetActive(false);
            LoadingScreenTips.gameObject.SetActive(false);

            yield return new WaitForSeconds(waitTime);

           _bus.Publish(new ResetCameraMessage(this));
            // LoadingScreenHiddenMessage goes out before the object deactivates.
            _bus.Publish(new LoadingScreenHiddenMessage(this));
            gameObject.SetActive(false);
        }

        private void OnShow(ShowLoadingScreenMessage obj)
        {
            _musicManager.SetSoundLoop("music_ladescreen", 0.5f, true);
            ResetBackground();
            SkipButton.gameObject.SetActive(false);
            LoadingIcon.gameObject.SetActive(true);
            LoadingImage.gameObject.SetActive(true);

            // Clearing _doHide lets a new hide request be recorded for this showing.
            _doHide = false;
            gameObject.SetActive(true);

            if (LoadingScreenTips != null)
            {
                LoadingScreenTips.gameObject.SetActive(true);
            }

            // An empty or missing message leaves the label blank until progress or localization
            // updates fill it.
            if (Label != null && !string.IsNullOrEmpty(obj.Message))
            {
                Label.text = obj.Message;
            }
            else
            {
                Label.text = string.Empty;
            }
        }

        private void ResetBackground()
        {
            // Setting the clouds inactive lets the next HideScreenRoutine animate them again.
            CloudAnimator.SetBool(_cloudAnimatorActive, false);
        }
    }
}
