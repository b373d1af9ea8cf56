/*
 * Popup view that fills its UI from NewsData after the base class has processed the data. A
 * background texture resizes the popup to the texture's size and swaps the default background for
 * the custom one. An animal id spawns an animal view that replays a happy animation every five
 * seconds until Close cancels it.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.News
{
    using Core.Messages;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    public class NewsNotification : BackendNotification<NewsData>
    {
        public RawImage BackgroundTexture;
        public UIGameEntityView EntityView;
        public Text Title;
        public TextMeshProUGUI ContentPro;
        public Image DefaultBackground;
        public RawImage CustomBackground;

        protected override void ProcessData(NewsData data)
		{
		    base.ProcessData(data);

		    Title.text = data.Title;
			// Only the exact "<br />" spelling is replaced; for example, "a<br />b" becomes
			// "a\nb".
			ContentPro.text = data.Content.Replace("<br />", "\n");


            if (data.Background != null) {
                var radios = new Vector2(data.Background.width, data.Background.height);

                // sizeDelta takes the texture's pixel size; for example, an 800x400 texture gives
                // 800x400.
                this.gameObject.GetComponent<RectTransform>().sizeDelta = radios;

            BackgroundTexture.texture = data.Background;
            DefaultBackground.gameObject.SetActive(false);
            CustomBackground.gameObject.SetActive(true);

            }else{
                DefaultBackground.gameObject.SetActive(true);
                CustomBackground.gameObject.SetActive(false);
            }



            if (!string.IsNullOrEmpty(data.AnimalId)) {
                EntityView.GameEntity =  UIGameEntityRenderer.CreateGameObject(GameEntityTypeZoo.ANIMALS, data.AnimalId, "male");
			    // InvokeRepeating finds PlayHappy by its name, first after one second and then
			    // every five. Renaming the method breaks this without a compile error.
			    InvokeRepeating("PlayHappy", 1.0f, 5.0f);
            }



		}

        private void PlayHappy()
		{
			EntityView.GameEntity.GetModule<AnimationModule>().PlayAnimation("default_happy", null, true);
		}

        public override void Close()
	    {
		    base.Close();
		    // Cancels the repeating call so PlayHappy stops running for a closed popup.
		    CancelInvoke("PlayHappy");
	    }
    }
}
