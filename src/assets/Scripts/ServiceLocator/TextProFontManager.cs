/*
 * Swaps TextMeshPro fonts by system language. On Awake, TextProFontManager picks a font pair: the
 * first override whose language matches, or Default. Each of the three text components starts a
 * coroutine in Awake that waits frame by frame for the manager instance and then replaces its font
 * through GetLanguageFont. Only fonts equal to one of the default pair are replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace GalsaNia.Quatatia.TextPro
{
	public class KaInputField : TMP_InputField
	{
		protected override void Awake()
		{
			// A coroutine runs up to its first yield inside StartCoroutine, so if the manager
			// already exists the font is swapped before base.Awake.
			StartCoroutine(FontManagerCoroutine());
			base.Awake();
		}
		
		private IEnumerator FontManagerCoroutine()
		{
			while (TextProFontManager.Instance == null)
			{
				yield return null;
			}

			m_GlobalFontAsset = TextProFontManager.Instance.GetLanguageFont(m_GlobalFontAsset);
		}
	}
	
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class KaText : TextMeshPro
	{
		protected override void Awake()
		{
			StartCoroutine(FontManagerCoroutine());
			base.Awake();
		}
		
		private IEnumerator FontManagerCoroutine()
		{
			while (TextProFontManager.Instance == null)
			{
				yield return null;
			}

			m_fontAsset = TextProFontManager.Instance.GetLanguageFont(m_fontAsset);
		}
	}
	
	[ExecuteInEditMode] 
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public class KaTextGui : TextMeshProUGUI
	{
		protected override void Awake()
		{
			StartCoroutine(FontManagerCoroutine());
			base.Awake();
		}
		
		private IEnumerator FontManagerCoroutine()
		{
			while (TextProFontManager.Instance == null)
			{
				yield return null;
			}

			m_fontAsset = TextProFontManager.Instance.GetLanguageFont(m_fontAsset);
		}
	}
	
	public class TextProFontManager : MonoBehaviour
	{
		public static TextProFontManager Instance { get; set; }

		[Serializable]
		public class Fonts
		{
			public TMP_FontAsset PrimaryFont;
			public TMP_FontAsset SecondaryFont;
		}

		[Serializable]
		public class OverrideFonts
		{
			public SystemLanguage Language;
			public Fonts Fonts;
		}

		public Fonts Default;
		public OverrideFonts[] Overrides;

		private Fonts _current;

		void Awake()
		{
			// Each manager that wakes overwrites Instance, so the last one wins.
			Instance = this;
			_current = DetermineCurrentFonts(Application.systemLanguage);
		}	

		public TMP_FontAsset GetLanguageFont(TMP_FontAsset current)
		{
			// Maps the default primary to the current primary and the default secondary to the
			// current secondary; with no matching override the current pair is Default, so the
			// font comes back unchanged.
			if (Default.PrimaryFont == current)
			{
				return _current.PrimaryFont;
			}
			
			if (Default.SecondaryFont == current)
			{
				return _current.SecondaryFont;
			}

			return current;
		}

		private Fonts DetermineCurrentFonts(SystemLanguage language)
		{
			for (int i = 0; i < Overrides.Length; i++)
			{
				if (Overrides[i].Language == language)
				{
					return Overrides[i].Fonts;
				}
			}

			return Default;
		}
	}
}
