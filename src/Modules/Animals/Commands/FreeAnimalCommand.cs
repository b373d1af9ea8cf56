/*
 * Removes a number of animals from the warehouse and rewards the player with experience for them.
 * The constructor takes the shop item, construction plan, amount and owned product, and gets the
 * level service. The command sends the item id, amount and owned product id. ExecuteCommand reads
 * the warehouse copy's animal info, removes the animals, and gets the XP for one animal from
 * CalcFreeXp using the animal's level and the plan's placement XP. It grants that XP times the
 * amount, then counts the freed animals under baby or adult and under a shared total.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using UnityEngine;

public class FreeAnimalCommand : AbstractCommand
{
	protected IConstructionPlan _plan;
	protected IShopItem _item;
	protected int _amount;
	protected IUserLevelProvider _userLevel;
	private IUserProduct _product;

	public FreeAnimalCommand(IShopItem item, IConstructionPlan plan, int amount, IUserProduct product)
	{
		_plan = plan;
		_item = item;
		_amount = amount;
		_product = product;

		// Resolved once at construction, so the level service must already be registered when the
		// command is built.
		_userLevel = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserLevelProvider>();
	}

	public override string CommandName
	{
		get { return "freeAnimal"; }
	}

	protected override void AddTransferData(Dictionary<string, object> data)
	{
		data.Add("id", _item.Id);
		data.Add("amount", _amount);
		data.Add("user_product_id", _product.Id);
	}

	protected override void ExecuteCommand()
	{
		// The warehouse copy is looked up by id, and its info is read before RemoveProductById
		// runs.
		var userProduct = _productManager.GetWarehouse().GetProductById(_product.Id);
		// so far all animals have the same specific type
		var animalInfo = (AnimalUserProductInfo)userProduct.Info;

		float levelRatio = animalInfo == null || animalInfo.Level <= 0 ? 0 : (animalInfo.Level * Const.Get("animal_free_xp_factor") / 100);

		_productManager.GetWarehouse().RemoveProductById(_product.Id, _amount);

		// Missing info or a level of zero or below counts as level 1, which gives no level bonus
		// in CalcFreeXp.
		int lvl = animalInfo == null || animalInfo.Level <= 0 ? 1 : animalInfo.Level;

		var gainExperience = CalcFreeXp(lvl, _plan.PlacementXp);

		// Total XP is per-animal XP times the amount, shown at the centre of the main camera's
		// view on its near clip plane.
		_userLevel.GrantXp(gainExperience * _amount, UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, UnityEngine.Camera.main.nearClipPlane)), true);

		// The baby check reads the product passed to the constructor, not the warehouse copy
		// fetched above.
		var animal = _product.Info as AnimalUserProductInfo;
		if (animal != null && animal.IsBaby)
		{
			_statistics.IncrementStat(_plan.ObjectId + "_freed_baby", _amount);
		}
		else
		{
			_statistics.IncrementStat(_plan.ObjectId + "_freed_adult", _amount);
		}
		// The plain "_freed" counter grows alongside whichever baby or adult counter was raised.
		_statistics.IncrementStat(_plan.ObjectId + "_freed", _amount);
	}

	/// <summary>
	/// Base XP is the floor of placementXp times animal_free_xp_factor, and it rises by (level - 1)
	/// times animal_level_free_xp_factor percent. For example, placementXp 50 with a factor of 2
	/// gives a base of 100; level 3 with a level factor of 50 gives a ratio of 1, so the result is
	/// 200.
	/// </summary>
	public static int CalcFreeXp(int level, int placementXp)
	{
		float levelUpRatio = (level - 1) * Const.Get("animal_level_free_xp_factor") / 100;
		
		var baseXp = Mathf.FloorToInt(placementXp * Const.Get("animal_free_xp_factor"));
		float levelRatio = baseXp * levelUpRatio;
		
		return Mathf.RoundToInt(baseXp + levelRatio);
	}
}
