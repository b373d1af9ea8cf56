/*
 * Checks that an icon sprite exists for every product template and for every string constant
 * declared on Icons. IconValidator rebuilds its two sub-validators at the start of each run and
 * yields their coroutines in turn, so products are fully checked before the defined icons. Each
 * sub-validator walks its elements one per step and looks up a sprite through its subclass
 * override. Whenever the lookup returns null, it records the element's info text. DrawStatus shows
 * progress while testing and the list of missing icons on failure.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Validation.Validators
{
	public class IconValidator : IValidation
	{
		private List<IIconSubValidator> _iconValidators = new List<IIconSubValidator>();

		public IconValidator()
		{
			
		}

		public void DrawStatus()
		{
			GUILayout.Label("Icons:",ValidationGUI.GetValidationGUIStyle(ValidationStyle.normal));
			foreach (var iconSubValidator in _iconValidators)
			{
				iconSubValidator.DrawStatus();
			}
		}

		/// <summary>
		/// Rebuilt on each run so the product templates are fetched fresh from the service locator
		/// every time.
		/// </summary>
		private void InitValidators()
		{
			_iconValidators.Clear();
			_iconValidators.Add(
				new ProductIconSubValidator(
					"Products",
					ServiceLocator.Instance.GetService<IProductManager>().GetTemplates()
				)
			);
			_iconValidators.Add(
				new DefinedIconsSubValidator(
					"Defined"
				)
			);
		}

		public IEnumerator StartValidation()
		{
			InitValidators();
			foreach (var subVal in _iconValidators)
			{
				// Yielding each nested enumerator runs the sub-validators one after another
				// instead of interleaving them.
				yield return subVal.StartValidation();
			}
			yield return null;
		}
	}

	public class DefinedIconsSubValidator : IconSubValidator<string>
	{

		/// <summary>
		/// The base class receives null objects and the list is filled here from the Icons
		/// constants. Each constant is cast to string, so a non-string constant would throw.
		/// </summary>
		public DefinedIconsSubValidator(string validationname, string inactiveAppendix = null): base(validationname, null, inactiveAppendix)
		{
			var definedIcons = new List<string>();
			var constants = Reflection.GetConstants(typeof(Icons));
			foreach (var fieldInfo in constants)
			{
				var value = (string) fieldInfo.GetValue(null);
				definedIcons.Add(value);
			}
			_myObjects = definedIcons;
		}

		protected override string GetInfoForElement(string element)
		{
			return element;
		}

		protected override Sprite GetSpriteForElement(string element)
		{
			return IconUtils.GetIcon(element);
		}
	}

	internal class ProductIconSubValidator : IconSubValidator<IProductTemplate>
	{
		public ProductIconSubValidator(string validationname, IEnumerable<IProductTemplate> objectsToTest, string inactiveAppendix = null) : base(validationname, objectsToTest, inactiveAppendix)
		{
		}

		protected override string GetInfoForElement(IProductTemplate element)
		{
			return (string) element.Id;
		}

		/// <summary>
		/// Resources.Load returns null for a path with no sprite, which the base class records as a
		/// missing icon.
		/// </summary>
		protected override Sprite GetSpriteForElement(IProductTemplate element)
		{
			return Resources.Load<Sprite>("Sprites/Icons/UI/" + element.Skin);
		}
	}

	public interface IIconSubValidator : IValidation
	{
	}

	public abstract class IconSubValidator<T> : IIconSubValidator where T : class
	{
		private ValidationState _currentValidationState;
		private string _currentStatus;
		private string _validationname;
		protected IEnumerable<T> _myObjects;

		protected abstract string GetInfoForElement(T element);
		protected abstract Sprite GetSpriteForElement(T element);

		/// <summary>
		/// Info texts of elements whose sprite lookup returned null; the list is cleared at the
		/// start of each run.
		/// </summary>
		private List<string> _missingIcons = new List<string>();

		public IconSubValidator(string validationname, IEnumerable<T> objectsToTest, string inactiveAppendix = null)
		{
			_validationname = validationname;
			_myObjects = objectsToTest;
		}

		/// <summary>
		/// Only the testing, success and error states draw anything; any other state leaves this
		/// validator's area empty.
		/// </summary>
		public void DrawStatus()
		{
			switch (_currentValidationState)
			{
				case ValidationState.testing:
					GUILayout.Label(_validationname + ":" + _currentStatus,ValidationGUI.GetValidationGUIStyle(ValidationStyle.normal));
					break;
				case ValidationState.success:
					GUILayout.Label(_validationname + ": success", ValidationGUI.GetValidationGUIStyle(ValidationStyle.success));
					break;
				case ValidationState.error:
					GUILayout.Label(_validationname + ": failed",ValidationGUI.GetValidationGUIStyle(ValidationStyle.error));

					GUILayout.Label("Missing icons:", ValidationGUI.GetValidationGUIStyle(ValidationStyle.error));
					foreach (var missingIcon in _missingIcons)
					{
						GUILayout.Label("-" + missingIcon, ValidationGUI.GetValidationGUIStyle(ValidationStyle.error));
					}

					break;
				default:
					break;
			}
		}

		public IEnumerator StartValidation()
		{
			_missingIcons.Clear();
			_currentValidationState = ValidationState.testing;
			// Handles one element per yield, so a long list spreads over many steps while
			// _currentStatus names the element being checked.
			foreach (var templ in _myObjects)
			{
				_currentStatus = "Testing:" + GetInfoForElement(templ);
				var iconTemplate = GetSpriteForElement(templ);
				if (iconTemplate == null)
				{
					_missingIcons.Add(GetInfoForElement(templ));
				}
				yield return null;
			}

			_currentValidationState = _missingIcons.Count > 0 ? ValidationState.error : ValidationState.success;
			yield return null;
		}
	}
}
