/*
 * UI bucket for one food type that the player drags onto an enclosure to feed its animals. SetData
 * fills in the price, bonus text, food type, trough flag and target enclosure. Reading
 * DragControle checks the player's balance against the price. If it is enough, it sends
 * FeedingStarted upward; otherwise it publishes the insufficient-balance alert and sends
 * FeedingAborted. In both cases it returns a FeedingDragDropControl for this bucket, and a click
 * plays a drag-hand animation as a hint.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Animals.Needs {

	public class FeedingBucket : MonoBehaviour, IDragObjectDataProvider {

		public PriceDisplayConfig PriceDisplay;		
		public Text Bonus;
		public Sprite Bucket;
		public DragCursorType dragCursorType;

		public EnclosureDataProvider Enclosure { get; private set; }

		public FoodType FoodType { get; private set; }

		public bool IsTrough { get; private set; }

		public void SetData(IBasePrice price, string bonusText, FoodType foodType, EnclosureDataProvider enclosure, bool isTrough = false) {
			PriceDisplay.Price = price;
			Bonus.text = bonusText;
			FoodType = foodType;
			IsTrough = isTrough;
			Enclosure = enclosure;
		}

		public void OnClick() {
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, new AnimatedEffect(transform.position, "TutorialHandDragLeft")));
		}

		#region IDragObjectDataProvider implementation

		public Sprite Sprite { get { return Bucket; }}

		/// <summary>
		/// The bucket itself is the drag source; AnimalFeedingModule matches it by type and by
		/// enclosure owner.
		/// </summary>
		public object DragSource { get { return this; }}

		public UnityEngine.Transform DragObjectPosition { get { return gameObject.transform; }}
			
		public bool MayDrag { get { return true; }}

		public GalsaNia.Quatatia.Input.DragDrop.DragDropControle DragControle { 
			get {
				// This getter has side effects, so every read repeats the balance check and the
				// upward message.
				IBalanceProvider balance = ServiceLocator.Instance.GetService<IPaymentManager>() as IBalanceProvider;
				Payment.Requests.PaymentFailure failure = balance.HasSufficientBalance(PriceDisplay.Price, 1);	
				if(failure == Payment.Requests.PaymentFailure.None) {
					gameObject.SendMessageUpwards("FeedingStarted", this);
				} else {
					ServiceLocator.Instance.GetService<IMessageBus>().Publish(balance.ShowInsufficientAlert(PriceDisplay.Price, 1, failure));
					gameObject.SendMessageUpwards("FeedingAborted");
				}
				
				FeedingDragDropControl control = new FeedingDragDropControl(DragSource, Enclosure, this);
				// Turns border scrolling on, overriding the false that the control's constructor
				// sets.
				control.ShouldScrollAtBorder = true;
				return control;
			}
		}

		public DragCursorType DragCursorType { 
			get {
				return dragCursorType;
			}
		}

		#endregion
	}
}
