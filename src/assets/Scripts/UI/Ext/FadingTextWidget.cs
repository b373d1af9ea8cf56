/*
 * Listens on the message bus for ShowFadingTextMessage. For each message it loads the prefab named
 * after the message's FadingText type, places it in the in-game or overlay container, sets its
 * label and starts the fade. Each spawned text destroys itself when its fade completes.
 */
using System;
using UnityEngine;

namespace GalsaNia.Scripts.UI
{
    public class FadingTextWidget : ViewModelBehavior
    {
        public Transform Container;
        public Transform OverlayContainer;
        
        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<ShowFadingTextMessage>(OnShowText));
        }

        private void OnShowText(ShowFadingTextMessage msg)
        {
            FadingText text = CreateText(msg.FadingTextType, msg.SortLayer);
            
            text.Label.text = msg.Text;
            text.StartTween(msg.Delay, msg.Duration);
        }

        private FadingText CreateText(Type type, FadingTextSortLayer layer)
        {
            // For FadingTextCheckmark this loads "Prefabs/UI/FadingText/FadingTextCheckmark" from
            // a Resources folder. A missing prefab throws.
            string rootPath = string.Format("Prefabs/UI/FadingText/{0}", type.Name);
            GameObject prefab = Resources.Load<GameObject>(rootPath);

            if (prefab == null)
            {
                string msg = "Could not find prefab for fading text '"+type.Name+"'";
                throw new Exception(msg);
            }

	        // Passing false keeps the prefab's local layout under the new parent. Every layer
	        // other than Ingame goes to OverlayContainer.
	        GameObject go = Instantiate(
                                    prefab,
                                    layer == FadingTextSortLayer.Ingame ? Container : OverlayContainer,
                                    false);

            // The search includes children, so the component may sit below the prefab root. If
            // none is found, OnShowText hits a null reference.
            FadingText fadingText = go.GetComponentInChildren<FadingText>();

            return fadingText;
        }
    }
}
