
/*
 * Product info for decorations. Two infos match only when the base match succeeds and their Empty
 * flags are equal; the sell price is passed through unchanged.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo {
	class DecorationUserProductInfo : BaseUserProductInfo {
		public bool Empty { get; set; }

		#region implemented abstract members of BaseUserProductInfo
		public override uint GetModifiedSellPrice (uint price) {
			return price;
		}

		public override bool Matches (IUserProductInfo other) {
			if (!base.Matches (other))
				return false;

			// This relies on the base match having already rejected infos that are not decoration
			// infos.
			DecorationUserProductInfo otherInfo = other as DecorationUserProductInfo;

			return otherInfo.Empty == this.Empty;
		}
		#endregion

	}
}
