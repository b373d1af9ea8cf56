/*
 * Loads and serves the translation table. Localization fills it from cached chunk responses when
 * the cache is valid and the saved language matches the system language; otherwise it downloads
 * chunks of 1000 keys until a chunk comes back short. On completion it applies queued lazy
 * translations, marks itself initialized and publishes LocaLoadedMessage. Lookups replace tokens
 * written as "$name" or "[name]". An unknown key is returned as it is while a single-key fetch
 * starts. The static Loca wrapper and the TranslationPropertyReference queue sit on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Alvario.Languages;

using UnityEngine;


namespace GalsaNia.Quatatia.Services
{
	public static class Loca
	{
		private static ILocalization _loca;
		/// <summary>
		/// The service is looked up on first use and kept; while the lookup yields null, each
		/// access tries again.
		/// </summary>
		private static ILocalization _Loca { get{ return _loca ?? (_loca = ServiceLocator.Instance.GetService<ILocalization>());}}

		public static bool Exists(string key)
		{
			return _Loca != null && _Loca.HasKey(key);
		}

		public static string Get(string key, params string[] tokens)
		{
			// Without a localization service the key itself is returned.
			return _Loca == null ? key : _Loca.GetString(key, tokens);
		}
		
		public static string GetISOSystemLanguage()
		{
			// System languages not listed below fall back to "us".
			string isoSystemLangCode = "us";
			
			switch(Application.systemLanguage)
			{
				case SystemLanguage.Czech:
				case SystemLanguage.French:
				case SystemLanguage.Greek:
				case SystemLanguage.Italian:
				case SystemLanguage.Norwegian: 
				case SystemLanguage.Romanian:
				case SystemLanguage.Russian:
					// Takes the first two letters of the enum name in lower case: Czech gives
					// "cz", Greek "gr", Norwegian "no".
					isoSystemLangCode = Application.systemLanguage.ToString().Substring(0,2).ToLower();
					break;
				case SystemLanguage.Danish:
					isoSystemLangCode = "dk";
					break;
				case SystemLanguage.Swedish:
					isoSystemLangCode = "se";
					break;
				case SystemLanguage.Turkish:
					isoSystemLangCode = "tr";
					break;
				case SystemLanguage.Polish:
					isoSystemLangCode = "pl";
					break;
				case SystemLanguage.Dutch:
					isoSystemLangCode = "nl";
					break;
				case SystemLanguage.Spanish:
					isoSystemLangCode = "es";
					break;
				case SystemLanguage.German:
					isoSystemLangCode = "de";
					break;
				case SystemLanguage.Chinese:
					isoSystemLangCode = "cn";
					break;
			}
			
			return isoSystemLangCode;
		}
	}

	#pragma warning disable 618
	public class Localization : InitializableService, ILocalization
	{
		protected UtilService _utilService;
		private Dictionary<string, string> _locaTable;
		private List<ITranslationPropertyReference> translationStack;
		
		//size of one loca transaction chunk
		protected const int LOCA_CHUNK_SIZE = 1000;
		/// <summary>
		/// Offset sent with the next chunk request; CheckResult sets it to the total number of keys
		/// loaded so far.
		/// </summary>
		protected int _nextChunk;
		private int _entries;
		private IUserManager _userManager;
		
		private const string PLAYER_PREFS_LANGUAGE = "loaded_language";

		public Localization(UtilService utilService, IMessageBus messageBus, IUserManager userManager)
			: base(messageBus)
		{
			_utilService = utilService;
			_userManager = userManager;
			translationStack = new List<ITranslationPropertyReference>();
		}
		
		public override int PriorityNum
		{
			get { return 0; }
		}
		
		
		protected override void InitializeSelf()
		{
			// Prevents the web handlers from being registered a second time.
			if (IsInitialized)
				return;

			_utilService.getLocalizationPart.OnComplete += getLocalizationPart_OnComplete;
			_utilService.getLocalizationPart.OnError += OnError;

			_utilService.getLocalization.OnComplete += getLocalization_OnComplete;
			_utilService.getLocalization.OnError += OnError;
			
			_locaTable = new Dictionary<string, string>();
			
			// On first run the system language is stored, so InitializeLocaLoading has a saved
			// language to compare against.
			if(!PlayerPrefs.HasKey(PLAYER_PREFS_LANGUAGE))
			{
				PlayerPrefs.SetString(PLAYER_PREFS_LANGUAGE, LanguageHelper.GetSystemLanguageCode());
				PlayerPrefs.Save();
			}
		
			InitializeLocaLoading();
		}
		
		private void InitializeLocaLoading()
		{
			string lastSavedLanguage = PlayerPrefs.GetString(PLAYER_PREFS_LANGUAGE);

			_bus.Publish(new UpdateLoadingScreenMessage("loca", this, false));
			
			// Cached text is used only when the language saved with the last full download equals
			// the current system language; a changed system language forces a fresh download
			// starting at offset 0.
			if (DBCache.Instance.CacheValid() && lastSavedLanguage == LanguageHelper.GetSystemLanguageCode())
			{
				bool isCacheResult = false;
				List<GetLocalizationTableResponse> locaPartCache = (DBCacheConfig.IsCached("LocaPart")) ? DBCache.Instance.CacheHandler.Fetch<GetLocalizationTableResponse>("LocaPart", out isCacheResult) : new List<GetLocalizationTableResponse>();
				
				if(isCacheResult)
				{
					foreach(var result in locaPartCache)
					{
						var keys = result.Loca.Keys;
						
						// "empty_count" is skipped here, as in CheckResult, so it never becomes a
						// translation key.
						foreach(var key in keys.Cast<string>().Where(key => key != "empty_count"))
						{
							_locaTable[key] = (string) result.Loca[key];
						}
					}
						
					// Properties queued through GetStringLazyInit before loading are translated
					// now, and the queue is emptied.
					foreach (var property in translationStack)
					{
						property.translateProperty(GetString(property.getKey(), property.getTokens()));
					}

					translationStack.Clear();
					IsInitializedSelf = true;
						
					_bus.Publish(new LocaLoadedMessage(this));
					
					_bus.Publish(new UpdateLoadingScreenMessage("loca", this, true));
				}
				else
				{
					// The cache counted as valid but returned no result, so the table is
					// downloaded instead.
					LoadTablePart();
				}
			}
			else
			{
				LoadTablePart();
			}
		}

		public int CurrentSize()
		{
			return _locaTable == null ? 0 : _locaTable.Count;
		}

		protected virtual void LoadTablePart()
		{
			_utilService.GetLocalizationPart(LOCA_CHUNK_SIZE, _nextChunk);
		}

		protected string GetCurrentIdentifier()
		{
			return LOCA_CHUNK_SIZE + "_" + _nextChunk;
		}

		public bool HasKey(string key)
		{
			
			return _locaTable != null && _locaTable.ContainsKey(key); 
		}
		
		protected override void DeInitializeSelf()
		{
			_nextChunk = 0;
			_entries = 0;
			_utilService.getLocalizationPart.OnComplete -= getLocalizationPart_OnComplete;
			_utilService.getLocalizationPart.OnError -= OnError;

			_utilService.getLocalization.OnComplete -= getLocalization_OnComplete;
			_utilService.getLocalization.OnError -= OnError;
			IsInitializedSelf = false;
		}

		

		public string GetString(string key, Dictionary<string, string> tokens)
		{
			string translatedString = GetString(key);

			if (tokens == null) return translatedString;

			foreach (var prop in tokens)
			{
				// Both placeholder forms are replaced; for example, the token requiredads=5 turns
				// "[requiredads] ads" into "5 ads".
				translatedString = translatedString.Replace("$" + prop.Key, prop.Value);
				translatedString = translatedString.Replace("[" + prop.Key + "]", prop.Value);
			}

			return translatedString;
		}


		public string GetString(string key, params string[] parameterTuples)
		{
			string translatedString = GetString(key);
			if (parameterTuples != null)
			{
				// Tokens come as name/value pairs; an odd count returns the translation with no
				// substitution at all.
				if (parameterTuples.Length % 2 != 0)
				{
					return translatedString;
				}

				for (int i = 0; i < parameterTuples.Length; i += 2)
				{
					translatedString = translatedString.Replace("$" + parameterTuples[i], parameterTuples[i + 1]);
					translatedString = translatedString.Replace("[" + parameterTuples[i] + "]", parameterTuples[i + 1]);
				}
			}
			return translatedString;
		}

		private string GetString(string key)
		{
			// A null table or an empty key returns the key unchanged.
			if (_locaTable == null || key == string.Empty)
				return key;

			if (_locaTable.ContainsKey(key))
			{
				var translation = _locaTable[key];

				// "$username" becomes the player's name only once the username is validated;
				// otherwise it is removed.
				if (_userManager != null && _userManager.User != null && _userManager.User.Settings.UsernameValidated)
				{
					translation = translation.Replace("$username", _userManager.User.Username);
				}
				else
				{
					translation = translation.Replace("$username", string.Empty);
				}

				// Turns the two-character sequence backslash-n from the table into a real line
				// break.
				translation = translation.Replace("\\n", "\n");


				return translation;
			}

			// A missing key after loading starts a single-key fetch. getLocalization_OnComplete
			// stores the answer, so a later call returns the translation while this call returns
			// the key.
			if (IsInitialized)
			{
				if (_utilService != null)
				{
					_utilService.GetLocalization(key);
				}

				return key;
			}
			return key;
		}

		private void OnError(WebError error)
		{
			WebLogger.Log(error);
		}

		private void getLocalizationPart_OnComplete(GetLocalizationTableResponse response)
		{
			// A full chunk means more keys may follow, so the next chunk is requested from the new
			// offset; for example, 1000 keys move the offset to 1000, and a following chunk of 420
			// ends loading.
			if (CheckResult(response) >= LOCA_CHUNK_SIZE)
			{

				LoadTablePart();
			}
			else
			{
				foreach (var property in translationStack)
				{
					property.translateProperty(GetString(property.getKey(), property.getTokens()));
				}

				translationStack.Clear();
				IsInitializedSelf = true;
				
				// Saves the language this table was downloaded for, which InitializeLocaLoading
				// compares against next time.
				PlayerPrefs.SetString(PLAYER_PREFS_LANGUAGE, LanguageHelper.GetSystemLanguageCode());
				PlayerPrefs.Save();
				
				_bus.Publish(new LocaLoadedMessage(this));
				
				_bus.Publish(new UpdateLoadingScreenMessage("loca", this, true));
			}
		}

		private int CheckResult(GetLocalizationTableResponse response)
		{
			var data = GetData(response);

			if (DBCache.Instance.CachingEnabled() && DBCacheConfig.IsCached("LocaPart"))
			{
				// Each chunk is cached under chunk size and offset taken before the offset
				// advances, for example "1000_0" and then "1000_1000".
				DBCache.Instance.CacheHandler.Insert("LocaPart", response, GetCurrentIdentifier());
			}

			var keys = data.Keys;
			int newKeyCount = 0;
			foreach (string s in keys)
			{
				if (s == "empty_count")
				{
					continue;
				}
				_entries++;
				newKeyCount++;
				_locaTable[s] = (string)data[s];
			}
			// The offset is cumulative and counts each key received except "empty_count",
			// including keys repeated across chunks.
			_nextChunk = _entries;
			return newKeyCount;
		}

		protected virtual AnnoyingIosHashtable GetData(GetLocalizationTableResponse response)
		{
			return response.Loca;
		}

		private void getLocalization_OnComplete(GetLocalizationResponse response)
		{
			if (_locaTable != null)
				_locaTable[response.hash] = response.value;
		}

		public void GetStringLazyInit<T>(T outObj, System.Linq.Expressions.Expression<Func<T, string>> outExpr,
			string key, Dictionary<string, string> tokens = null)
		{
			// outExpr must be a property access such as x => x.Text; any other expression body
			// makes these casts throw.
			var body = (System.Linq.Expressions.MemberExpression) outExpr.Body;
			var prop = (PropertyInfo) body.Member;
			var reference = new TranslationPropertyReference<T>(outObj, prop, key, tokens);
			// Translated immediately once loaded; otherwise queued and applied when the table
			// finishes loading.
			if (IsInitialized)
			{
				reference.translateProperty(GetString(key, tokens));
			}
			else
			{
				translationStack.Add(reference);
			}
		}
	}

	#pragma warning restore 618
	public class LocaLoadedMessage : MessageBase
	{
		public LocaLoadedMessage(object sender) : base(sender)
		{
		}
	}
	
	public class TranslationPropertyReference<T> : ITranslationPropertyReference
	{
		private PropertyInfo _prop;
		private T _outObj;
		private string _key;
		private Dictionary<string, string> _tokens;

		public TranslationPropertyReference(T outObj, PropertyInfo prop, string key, Dictionary<string, string> tokens = null)
		{
			_outObj = outObj;
			_prop = prop;
			_key = key;
			_tokens = tokens;
		}

		public string getKey()
		{
			return _key;
		}

		public Dictionary<string, string> getTokens()
		{
			return _tokens;
		}

		public void translateProperty(string translation)
		{
			// Writes the translation into the stored object's property through reflection.
			_prop.SetValue(_outObj, translation, null);
		}
	}
}
