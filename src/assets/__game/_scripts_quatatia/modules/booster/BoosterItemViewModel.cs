/*
 * Drives one card in a booster-opening layout. SetData stores the item and calls Refresh, which
 * rebuilds the card from its opened state. Refresh also disables the button and hides the lock, so
 * Activate and ShowLock must be called after it to turn them back on. PlayShow flies the card in
 * from the parent's origin to its layout position. Reveal plays the particle effect, then
 * refreshes to show the revealed side. Clicks on unopened cards are passed to ancestors through
 * SendMessageUpwards as "OnItemClicked".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterItemViewModel : ViewModelBehavior
    {
        /// <summary>
        /// Border sprites keyed by the rarity enum's name, for example "epic" for
        /// ProductRarity.epic.
        /// </summary>
        public List<KeySpritePair> RarityBorders;

        public Transform HiddenView;
        public Transform RevealedView;
        public ProductViewModel Product;
        public ButtonWithGraphic Button;
        public ParticleSystem RevealEffect;
        public Transform Lock;
        public Image RarityBorder;
        public Image PuzzleIcon;

        public IBoosterItem Item
        {
            get { return _item; }
        }

        IBoosterItem _item;
        /// <summary>
        /// Layout position captured at awake, before any tween moves the card, so every fly-in ends
        /// at the same spot.
        /// </summary>
        Vector3 _originalPosition;
        /// <summary>
        /// Set for the length of the fly-in tween, so repeated PlayShow calls are ignored until
        /// OnShown clears it.
        /// </summary>
        bool _animating;

        #region View

        public override void OnAwake()
        {
            base.OnAwake();
            _originalPosition = transform.localPosition;
        }

        public void SetData(IBoosterItem item)
        {
            _item = item;
            this.Refresh();
        }

        /// <summary>
        /// Reads _item throughout, so SetData must have been called first. Every optional view
        /// reference is null-checked, so prefabs may leave any of them unassigned.
        /// </summary>
        protected virtual void Refresh()
        {
            if (Product != null)
                Product.Template = _item.Product;

            if (RarityBorder != null)
            {
                // If no key matches the item's rarity, the border keeps its current sprite.
                KeySpritePair borderResource = RarityBorders.FirstOrDefault(each => each.Key == _item.Product.Rarity.ToString());
                if (borderResource != null)
                {
                    RarityBorder.sprite = borderResource.Sprite;
                }
            }

            if (PuzzleIcon != null)
                PuzzleIcon.gameObject.SetActive(_item.Product.HasExtensionData<ConvertibleProductExtension>());

            if (HiddenView != null)
                HiddenView.gameObject.SetActive(!_item.Opened);

            if (RevealedView != null)
                RevealedView.gameObject.SetActive(_item.Opened);

            this.SetRarityEffectColor();

            if (RevealEffect != null)
                RevealEffect.gameObject.SetActive(_item.Opened);

            
            // Refresh always leaves the button disabled. Activate enables it again for unopened
            // items.
            if (Button != null)
                Button.interactable = false;
            
            if (Lock != null)
                Lock.gameObject.SetActive(false);
        }

        public void PlayShow()
        {
            if (_animating)
            {
                return;
            }
            _animating = true;
            
            // The effect is hidden during the fly-in so it does not play at the card's start
            // point.
            if (RevealEffect != null)
                RevealEffect.gameObject.SetActive(false);

            // Scale starts at zero before the object is activated, so the card never appears at
            // full size at the origin.
            this.gameObject.transform.localScale = new Vector3(0, 0, 1);
            // Each endpoint is listed twice, so the spline both starts at the local origin and
            // ends exactly at _originalPosition.
            var path = new LTSpline( new Vector3[] {
                new Vector3(0, 0, 0),
                new Vector3(0, 0, 0),  //Also tween has always to enter via the start point
                _originalPosition,
                _originalPosition }
            );

            // Scaling finishes in 0.6 s while the move takes 1 s. Only the move tween's completion
            // clears _animating.
            var scaleTween = LeanTween.scale(this.gameObject, new Vector3(1f, 1f, 1), 0.6f)
                                      .setEase(LeanTweenType.easeInOutQuad);

            var tween = LeanTween.moveSplineLocal(this.gameObject, path.pts, 1f);
            tween.setEase(LeanTweenType.easeInOutQuad)
                 .setOnComplete(OnShown);

            // Activated after both tweens are set up, with the scale already zero.
            this.gameObject.SetActive(true);
        }

        void OnShown()
        {
            _animating = false;
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Coroutines need an active GameObject, so Reveal only works while the card is shown.
        /// </summary>
        public void Reveal()
        {
            StartCoroutine(this.PlayRevealEffect());
        }

        /// <summary>
        /// Refresh shows the revealed view and keeps the effect on only if _item.Opened is already
        /// true, so the caller must mark the item opened before calling Reveal. Without an effect,
        /// the refresh happens at once.
        /// </summary>
        IEnumerator PlayRevealEffect()
        {
            if (RevealEffect != null)
            {
                RevealEffect.gameObject.SetActive(true);
                // Passing true also plays all child particle systems.
                RevealEffect.Play(true);

                // The short wait lets the burst cover the card before it flips to the revealed
                // view.
                yield return new WaitForSeconds(0.2f);
            }

            this.Refresh();
        }

        public void Activate()
        {
            if (Button != null &&
                !_item.Opened)
            {
                Button.interactable = true;
            }
        }

        public void OnClick()
        {
            if (_item.Opened)
                return;

            // Calls OnItemClicked on this object and on every ancestor that defines it, with this
            // card as the argument.
            this.gameObject.SendMessageUpwards("OnItemClicked", this);
        }

        public void ShowLock()
        {
            if (Lock != null &&
                !_item.Opened)
            {
                Lock.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Chooses the tint for the product's rarity, defaulting to white for any other rarity. For
        /// example, rare gives about (0.41, 0.53, 1.0). The tint is applied as the start color of
        /// the reveal effect and all of its child particle systems.
        /// </summary>
        void SetRarityEffectColor()
        {
            var color = Color.white;
            if (_item.Product.Rarity == ProductRarity.common)
            {
                color = new Color(57/255f, 103/255f, 57/255f);
            }
            if (_item.Product.Rarity == ProductRarity.rare)
            {
                color = new Color(105/255f, 136/255f, 1f);
            }
            if (_item.Product.Rarity == ProductRarity.epic)
            {
                color = new Color(235/255f, 45/255f, 1f);
            }
            if (_item.Product.Rarity == ProductRarity.legendary)
            {
                color = new Color(255/255f, 230/255f, 70/255f);
            }

            if (RevealEffect == null)
                return;

            // GetComponentsInChildren includes the component on RevealEffect itself, so the root
            // system is tinted too.
            var child = RevealEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (var system in child)
            {
                // The main module is a struct wrapper; assigning through the copy still updates
                // the particle system.
                var main = system.main;
                main.startColor = color;
            }
        }

        #endregion
    }
}
