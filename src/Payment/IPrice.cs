
/*
 * A currency price that can be cloned or given a new int price, returning an IPrice.
 */
namespace GalsaNia.Quatatia.Payment {
    public interface IPrice : IBasePrice {
        Currency Currency { get; set; }

        string GetCurrencyLocaKey();
        IPrice Clone();
        IPrice SetPrice(int price);
    }
}
