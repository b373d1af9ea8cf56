/*
 * Shows a swipeable list of localized loading-screen tips beside a speaker portrait chosen at
 * random. Awake subscribes to LocaLoadedMessage, builds the swipe-list provider and hides the
 * object. Until that message arrives, OnEnable keeps the object hidden. OnLocaLoaded then picks a
 * speaker, tints the bubble parts in its colour and builds one entry per tip number. It passes the
 * entries through Randomized into the provider, which calls UpdateTip and ResetTip to fill or
 * clear each LoadingTipViewModel.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class LoadingScreenTips : MonoBehaviour
    {
        public SwipeListConfig ListConfig;

        public Image Speaker;
        public Image[] coloredBubbleParts;

        private SwipeListContentProvider<LoadingTipViewModel, ILoadingTip> _contentListProvider;

        private bool _initialized;

        /// <summary>
        /// Inclusive range of tip numbers that become localization keys; 1 to 23 yields 23 tips.
        /// </summary>
        private int _tipNumberLowerBound = 1;
        private int _tipNumberUpperBound = 23;

        private void OnEnable()
        {
            // If anything activates the object before localization has loaded, this undoes it,
            // because the tip texts could not be looked up yet.
            if (!_initialized)
            {
                gameObject.SetActive(false);
            }
        }

        private void Awake()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<LocaLoadedMessage>(OnLocaLoaded);

            if (_contentListProvider == null)
            {
                _contentListProvider = new SwipeListContentProvider<LoadingTipViewModel, ILoadingTip>(ListConfig);
                _contentListProvider.UpdateDelegate = UpdateTip;
                _contentListProvider.ResetDelegate = ResetTip;
            }

            gameObject.SetActive(false);
            _initialized = false;
        }

        private void OnLocaLoaded(LocaLoadedMessage obj)
        {
            // The flag must be set before SetActive(true), because activation runs OnEnable, which
            // would otherwise deactivate the object again at once.
            _initialized = true;
            gameObject.SetActive(true);

            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Count - 1.
            DialogueSpeaker baseSpeaker = DialogueSpeakerConfig.BaseSpeakers[Random.Range(0, DialogueSpeakerConfig.BaseSpeakers.Count)];
            Speaker.sprite = IconUtils.GetIcon("char_" + baseSpeaker.SpeakerName.ToString().ToLower());

            foreach (var bubblePart in coloredBubbleParts)
            {
                bubblePart.color = baseSpeaker.SpeakerColor;
            }

            List<ILoadingTip> tips = new List<ILoadingTip>();
            for (int i = _tipNumberLowerBound; i <= _tipNumberUpperBound; i++)
            {
                // D3 pads to three digits, so i = 7 gives loading_tip_007 and i = 23 gives
                // loading_tip_023.
                string key = "loading_tip_" + i.ToString("D3");
                tips.Add(new VOLoadingTip
                {
                    TipTitle = Loca.Get("loading_tip_title"),
                    Tip = Loca.Get(key)
                });
            }
            _contentListProvider.UpdateData(tips.Randomized());
            ListConfig.UpdateDataProvider(_contentListProvider);
        }

        private void UpdateTip(LoadingTipViewModel comp, ILoadingTip data, int index)
        {
            comp.Data = data;
        }

        private void ResetTip(LoadingTipViewModel comp, int index)
        {
            comp.Data = null;
        }
    }
}
