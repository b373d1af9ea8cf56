/*
 * A service that owns the product template list and the user's warehouse. Templates arrive through
 * the "products"/"getProducts" template request. When they do not come from cache, each registered
 * extender attaches extension data to them. When user data arrives on the bus, every warehouse
 * product gets its template and extension data, and a new WarehouseManager wraps the list. The
 * lookup methods need the templates to be loaded, and DeInitializeSelf sets them back to null.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductManager : InitializableService, IProductManager, ITemplateRequester
    {
        /// <summary>
        /// The extenders, kept in registration order. Each one is asked for extension data for
        /// every template and user product.
        /// </summary>
        private readonly List<IProductTemplateExtender> _handler;

        /// <summary>
        /// The subscription is made in the constructor, independent of InitializeSelf, so user data
        /// is handled as soon as the service exists.
        /// </summary>
        public ProductManager(IMessageBus messageBus, IStatistics statistic) : base(messageBus)
        {
            _handler = new List<IProductTemplateExtender>();
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<GetProductsResponse>(OnGetProductsResponse, "products", "getProducts");
        }

        private void OnGetProductsResponse(GetProductsResponse result, bool loadedFromCache)
        {
            _templates = result.Templates;
            _templatesFromCache = loadedFromCache;
            // Cached templates are stored without running the extenders.
            // RegisterProductInfoHandler uses the same _templatesFromCache check.
            if (!loadedFromCache)
            {
                _templates.ForEach(a => { AddProductInfoData(a); });
            }
        }

        protected override void DeInitializeSelf()
        {
            _templates = null;
        }

        protected override void InitializeSelf()
        {
            // This only marks the service initialized; the template data comes in separately
            // through GetRequest's callback.
            IsInitializedSelf = true;
        }

        #region IProductManager implementation

        public IWarehouseManager GetWarehouse()
        {
            // This returns null until a UserDataReceivedMessage has been handled.
            return _warehouse;
        }

        public void RegisterProductInfoHandler(IProductTemplateExtender handler)
        {
            // A handler that is already registered is ignored. A new one is applied at once to
            // templates that were already loaded and were not from cache.
            if (!_handler.Contains(handler))
            {
                _handler.Add(handler);
                if (_templates != null && !_templatesFromCache)
                {
                    _templates.ForEach(t => t.AddExtensionData(handler.GetExtensionData(t, t.ExtensionInfoToken)));
                }
            }
        }

        /// <summary>
        /// This is an iterator, so _templates is first read when enumeration begins, not when the
        /// method is called.
        /// </summary>
        public IEnumerable<IProductTemplate> GetTemplates()
        {
            var count = _templates.Count;
            for (int i = 0; i < count; i++)
            {
                yield return _templates[i];
            }
        }

        /// <summary>
        /// A linear scan that compares Id.Value with templateId ordinally. The first match wins,
        /// and null is returned when nothing matches.
        /// </summary>
        public IProductTemplate GetTemplate(string templateId)
        {
            var count = _templates.Count;
            for (int i = 0; i < count; i++)
            {
                var template = _templates[i];
                if (string.Equals(template.Id.Value, templateId))
                {
                    return template;
                }
            }

            return null;
        }


        /// <summary>
        /// Returns the first template whose Skin equals skinName, or null.
        /// </summary>
        public IProductTemplate GetTemplateBySkin(string skinName)
        {
            foreach (var template in _templates)
            {
                if (template.Skin == skinName)
                {
                    return template;
                }
            }

            return null;
        }

        /// <summary>
        /// An unknown productId yields a null template on the new product. When no userProductId is
        /// given, a fresh MongoId is created. Extenders receive the template itself here, through
        /// the two-argument overload, rather than the product's token.
        /// </summary>
        public IUserProduct CreateUserProduct(string productId, IUserProductInfo info = null, MongoId userProductId = null)
        {
            var template = (VOProductTemplate) GetTemplate(productId);

            var product = new VOUserProduct
            {
                Id = userProductId == null ? MongoId.CreateNew() : userProductId,
                ProductId = productId,
                ProductTemplate = template,
                Info = info
            };
            AddProductInfoData(product, template);
            return product;
        }

        #endregion

        private void AddProductInfoData(VOProductTemplate template)
        {
            foreach (var handler in _handler)
            {
                var productInfo = handler.GetExtensionData(template,
                                                           template.ExtensionInfoToken);
                if (productInfo != null)
                {
                    template.AddExtensionData(productInfo);
                }
            }
        }

        private void AddProductInfoData(VOUserProduct product)
        {
            if (product == null)
                return;
            foreach (var handler in _handler)
            {
                var productInfo = handler.GetExtensionData(product,
                                                           product.ExtensionInfoToken);
                if (productInfo != null)
                {
                    product.AddExtensionData(productInfo);
                }
            }
        }

        private void AddProductInfoData(VOUserProduct product, VOProductTemplate template)
        {
            if (product == null)
                return;
            foreach (var handler in _handler)
            {
                var productInfo = handler.GetExtensionData(product,
                                                           template);
                if (productInfo != null)
                {
                    product.AddExtensionData(productInfo);
                }
            }
        }

        /// <summary>
        /// Products in the message are filled in place. Each message replaces the previous
        /// WarehouseManager.
        /// </summary>
        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            foreach (var product in msg.UserData.Warehouse)
            {
                product.ProductTemplate = GetTemplate(product.ProductId);
                AddProductInfoData(product);
            }

            _warehouse = new WarehouseManager(_bus, this, msg.UserData.Warehouse);
        }

        /// <summary>
        /// Does the same template and extension step as OnUserReceived for a single product. Null
        /// input is ignored.
        /// </summary>
        public void InitUserProduct(VOUserProduct userProduct)
        {
            if (userProduct == null)
                return;
            userProduct.ProductTemplate = GetTemplate(userProduct.ProductId);
            AddProductInfoData(userProduct);
        }

        private List<VOProductTemplate> _templates;
        private WarehouseManager _warehouse;
        private bool _templatesFromCache;
    }
}
