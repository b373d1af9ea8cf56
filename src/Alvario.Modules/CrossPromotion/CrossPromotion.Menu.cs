//
// CrossPromotion.Menu.cs
//
// Description: Abstract base class for all implementations of the CrossPromotion Menus
//

using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Alvario.Cache;
using Alvario.Languages;

using UBHEnterpriseKit;

namespace Alvario.Modules.CrossPromotion
{
public abstract class CrossPromotionMenu : MonoBehaviour
{
	public enum CrossPromotionMenuMode
	{
		GamesMenu,
		PromoMenu
	};

	#region Members
	protected CrossPromotionMenuMode MenuMode = CrossPromotionMenuMode.GamesMenu;
	public CrossPromotionPopUp PopUp { get; set; }

	public GameObject GridGO;
	public GameObject ContainerPrefab;
	public GameObject ButtonActiveGO;
	public GameObject ButtonInactiveGO;
	public int MenuIndex { get; protected set; }

	public bool Refreshing = false;
	public bool MenuChangedWhileRefreshing { get; set; }
	public float SecondsUntilRefresh;
	public Vector2 LandscapeCellSize { get; set; }
	public Vector2 PortraitCellSize { get; set; }

	protected string BaseURL = "https://m.gamestudio.example/";

	public string Language { get {return LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower(); } }
	public string URL { get; set;}
	#endregion

	/// <summary>
	/// Downloads only when the list holds no JSON yet or the refresh countdown has run out.
	/// Otherwise it re-applies the stored list, and only when the menu was switched during a
	/// refresh.
	/// </summary>
	public IEnumerator DownloadJSONData(CrossPromotionMenu menu, JSONDataList list, string url)
	{
		if (string.IsNullOrEmpty(list.JSON) || (menu.SecondsUntilRefresh <= 0)) // SecondsUntilRefresh Zeitabstand für die Abfrage
		{
			WWW www = new WWW(url, null, headers);
			PopUp.UpdateLoadingCircle(0, 0);

			// Reports progress to the popup every frame until the request finishes.
			while (!www.isDone) 
			{
                PopUp.UpdateLoadingCircle(www.progress, www.bytesDownloaded);
				yield return null;
			}

			// A failed request leaves the list untouched and applies nothing.
			if (string.IsNullOrEmpty(www.error))
			{
				menu.ProcessJSONData(list, www.text);
			}
	
			PopUp.UpdateLoadingCircle(1, www.bytesDownloaded);
			// Restarts the countdown whether or not the download succeeded, so a failed request is
			// not retried until the countdown runs out again.
			SecondsUntilRefresh = PopUp.CrossPromotionModule.RefreshCooldownSeconds;
		}
		else if (MenuChangedWhileRefreshing)
		{
			MenuChangedWhileRefreshing = false;
			ApplyJSONData(list);
		}

		yield break;
	}

	/// <summary>
	/// Parses and applies only when the wrapped reply differs from the text the list already holds.
	/// A parse error is ignored, and the list is applied anyway.
	/// </summary>
	public void ProcessJSONData(JSONDataList list, string data)
	{
		string jsonData;
		jsonData = "{\"Items\": " + data + "}"; // The JSONUtility always needs a root object, since we just receive an array, we need to add on that level
		
		if (jsonData != list.JSON)
		{
			// Stored before parsing, so a later identical reply is skipped even if this parse
			// threw.
			list.JSON = jsonData;
			try
			{
				JsonUtility.FromJsonOverwrite(list.JSON, list);
			}
			catch (System.Exception)
			{
				
			}
			
			ApplyJSONData(list);
		}
        else
        {
			// Even if the data doesn't need to be updated, the text should still be set. This is only done for the Text List.
			if (list.GetType() == typeof(DescriptionTextList))
				ApplyJSONData(list);
		}
	}

	/// <summary>
	/// This method starts the data retrieving and updating process if it isn't already in progress.
	/// </summary>
	public void UpdateContent()
	{
		// While Refreshing is true, further calls do nothing, so only one request is built at a
		// time.
		if (!Refreshing)
		{
			Refreshing = true;
			BuildURLForJSONData();
		}
	}
	
	/// <summary>
	/// The active and inactive buttons always show opposite states, and the menu object follows the
	/// active one.
	/// </summary>
	public void SetMenuActive(bool setActive)
	{
		ButtonActiveGO.SetActive(setActive);
		ButtonInactiveGO.SetActive(!setActive);
        gameObject.SetActive(setActive);
	}

	/// <summary>
	/// Container is a reference to one card, 
	/// therefore these must be instantiated to display all different content cards.
	/// </summary>
	public GameObject SpawnContainer()
	{
		GameObject instance = Instantiate(ContainerPrefab, GridGO.transform);
		// Forces unit scale under the grid, whatever scale the prefab carries.
		instance.transform.localScale = Vector3.one;
		return instance;
	}

    /// <summary>
    /// An empty or null URL does nothing. A cached texture is applied at once, and anything else is
    /// downloaded and cached. A failed download leaves the image as it was.
    /// </summary>
    public IEnumerator LoadImageFromCacheOrDownload(RawImage targetImage, string url)
    {
        if (!string.IsNullOrEmpty(url)) 
		{
            Texture2D tex;
            if(PopUp.CrossPromotionModule.TextureCache.TryGetCachedEntity(url, out tex))
            {
                targetImage.texture = tex;
            }      
            else
            {
                WWW www = new WWW(url);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    targetImage.texture = www.texture;
                    // Cached under the URL reported by the response.
                    PopUp.CrossPromotionModule.TextureCache.AddToCache(www.url, www.texture);
                }
            }
			
			// Tests the image's current texture, so an earlier texture is also clamped and shown
			// untinted after a failed download.
			if (targetImage.texture != null)
			{
				targetImage.texture.wrapMode = TextureWrapMode.Clamp;
				targetImage.color = Color.white;
			}
		}
    }

	public void _MenuButtonPressed()
	{
		PopUp._MenuButtonPressed(this);
	}

	/// <summary>
	/// Sent with every feed request; image downloads go without them.
	/// </summary>
	protected Dictionary<string, string> headers = new Dictionary<string, string>()
	{
		{"User-Agent", "Unity"}
	};
	public abstract void BuildURLForJSONData();
	public abstract void ApplyJSONData(JSONDataList list);
	public abstract void UpdateContainerLayout(bool orientationIsLandscape);
}
}
