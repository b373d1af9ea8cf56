/*
 * Builds flying-sprite and animated effects and publishes them as EffectMessages, so EffectManager
 * starts them on its next Update. A dropped product flies to the warehouse drop location, or to
 * the parts location if it has the convertible category. PlayMove can also attach a completion
 * callback to the effect.
 */
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;

public static class EffectsHelper
{
	public static void PlayDropProduct(IMessageBus bus, IProductTemplate product, bool playDrop = true)
	{
		// Uses a fixed start position of (0.5, 0.5, 0) when the caller gives none.
		PlayDropProduct(bus, product, new Vector3(0.5f, 0.5f), playDrop);
	}

	public static void PlayDropProduct(IMessageBus bus, IProductTemplate product, Vector3 startPosition, bool playDrop = true)
	{
		Vector3 endPosition = MenuButtons.Instance.WAREHOUSE_DROP_LOCATION;
		// The convertible category takes priority over the warehouse target.
		if (product.Categories.Contains(ProductCategory.convertible))
		{
			endPosition = MenuButtons.Instance.PARTS_DROP_LOCATION;
		}

		MoveSpriteVisualEffect effect = new CollectEffect(ProductUtils.GetProductImageSprite(product), startPosition, endPosition, 1, playDrop, "DroppedResourceEffect");

		// The bus itself is passed as the message sender.
		bus.Publish(new EffectMessage(bus, effect));
	}

	public static void PlayMove(IMessageBus bus, string icon, int amount, Vector3 from, Vector3 to, OnEffectDone onDone = null)
	{
		MoveSpriteVisualEffect effect = new CollectEffect(GalsaNia.Quatatia.Helper.IconUtils.GetIcon(icon), from, to, amount, false, "DroppedResourceEffect");
		// The callback is attached only when one is supplied, so a null onDone leaves the effect's
		// own callback unchanged.
		if (onDone != null)
		{
			effect.SetOnDoneCallback(onDone);
		}

		bus.Publish(new EffectMessage(bus, effect));
	}

	public static void ShowTutorialDragHand(Vector3 from)
	{
		// Unlike the other helpers, this one resolves the bus from the service locator.
		IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();

		bus.Publish(new EffectMessage(bus, new AnimatedEffect(from, "TutorialHandDragLeft")));
	}



}
