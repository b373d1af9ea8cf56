using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.ZooLevel;

namespace GalsaNia.Quatatia.Modules.TicketOffice
{
    /// <summary>
    /// A context menu for the ticket office. On Init it fills the name, subtitle, current money and
    /// cap from the building's data and construction plan.
    /// </summary>
    public class TicketOfficeContextMenu : ContextMenuBase
    {
        /// <summary>
        /// These UI fields are optional: Init skips any that are null.
        /// </summary>
        public Text Name;
        public Text Subtitle;
        public PriceDisplayConfig CurrentMoney;
        public Text MaxMoney;

        protected BuildingDataProvider _dataProvider;
        private IConstructionManager _constructions;

        protected override void OnAwake()
        {
            base.OnAwake();

            // The construction manager is fetched in OnAwake, so it is available by the time Init
            // runs.
            _constructions = ServiceLocator.Instance.GetService<IConstructionManager>();
        }

        public override void Init()
        {
            base.Init();

            // This relies on _entity having been set when Init runs. base.Init is called first.
            _dataProvider = _entity.GetModule<BuildingDataProvider>();

            // The name comes from the product template of the building's construction plan, found
            // by the building template id.
            var productTemplate = _constructions.GetPlanForObject(_dataProvider.Template.Id).ProductTemplate;

            if (Name != null)
                Name.text = ProductUtils.GetTranslation(productTemplate.Id);
            if (Subtitle != null)
                Subtitle.text = Loca.Get("ticket_office_balance");
            if (CurrentMoney != null)
                CurrentMoney.Price = new VOPrice((uint)_dataProvider.Data.TicketOfficeInfo.Money, Currency.Default);
            if (MaxMoney != null)
                MaxMoney.text = "/ " + _dataProvider.Data.TicketOfficeInfo.MaxMoney.FormatNumber();
        }

        /// <summary>
        /// Nothing of its own is undone here; it only defers to the base class.
        /// </summary>
        protected override void DeInit()
        {
            base.DeInit();
        }
    }
}
