/*
 * Shows one price entry for each item of the composite price in Config.Data. Update compares the
 * current Data with the last one by reference. It rebuilds all child entries only when a different
 * object, or null, is assigned.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PricePin : Pin
    {
        public GameObject PricePrefab;
        private bool initialized = false;
        private VOCompositePrice _data;

        private void Update()
        {
            // Data that isn't a VOCompositePrice counts as null, which clears the entries.
            var myData = Config.Data as VOCompositePrice;

            if (myData != _data)
            {
                this.transform.DestroyChildren();

                _data = myData;

                if (myData != null)
                {
                
                    foreach (var resPrice in myData.Prices)
                    {
                        var entry = Instantiate(PricePrefab, this.transform, false);
                        var config = entry.GetComponent<PriceDisplayConfig>();
                        // Each entry shows its price without a balance check. It gets a minimum
                        // height of 50 when it has a layout element.
                        config.CheckForSufficentBalance = false;
                        config.Price = resPrice;

                        var elem = entry.GetComponent<LayoutElement>();
                        if (elem != null)
                        {
                            elem.minHeight = 50;
                        }
                    }
                }
                else
                {
                    this.transform.DestroyChildren();
                }
            }
        }
    } 
}
