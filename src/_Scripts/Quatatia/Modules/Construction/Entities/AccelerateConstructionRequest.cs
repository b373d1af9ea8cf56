/*
 * Paid request that finishes a construction at once. Its price is the base buy option for the
 * module's command name multiplied by the remaining hours, rounded up. When executed, it completes
 * the module, counts a finished statistic for the object's template, shows a firework effect and
 * sends the object's instance id.
 */
namespace GalsaNia.Quatatia.Modules.Construction.Entities {
    using System;
    using Quatatia.Modules.Effects;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.Payment.Requests;

    public class AccelerateConstructionRequest : BasePaymentRequest<AccelerateConstructionRequest> {
        private EntityConstructionModule _module;

        public AccelerateConstructionRequest(EntityConstructionModule module) : base(CalcPrice(module), 1) {
            this._module = module;
        }

        private static VOPrice CalcPrice(EntityConstructionModule module) {
            var manager = Core.Service.ServiceLocator.Instance.GetService<IPaymentManager>();
            // The option key is built from the lower-cased command base name; for example, "Build"
            // gives "finish_build_base".
            IPrice basePrice = manager.GetBuyOption("finish_"+module.CommandBaseName.ToLower()+"_base");
            var timeLeft = (float)module.CompletionTime.GetRemainingSeconds();
            // For example, 5400 seconds left is 1.5 hours and rounds up to 2, so the price is
            // twice the base amount; with 0 seconds left the price is 0.
            var timeFactor = (uint)Math.Ceiling(timeLeft / 60 / 60);
            return new VOPrice(basePrice.Amount * timeFactor, basePrice.Currency);
        }

        protected override void ExecuteCommand() {
            base.ExecuteCommand();
            this._module.Accelerate();
            // The statistic name is the template id followed by "_finished".
            _statistics.IncrementStat( _module.Owner.GetModule<Quatatia.Park.ParkObjectDataProvider>().Template.Id+"_finished",1);
            var fireWork = new ParticleVisualEffect(this._module.Owner.Spatial.CenterCell.CenterWorldPos(), UnityEngine.Vector3.zero, "3DFirework");
            _messageBus.Publish(new Quatatia.Modules.Effects.Messages.EffectMessage(this, fireWork));
        }
        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data) {
            base.AddTransferData(data);
            data.Add("instance_id", this._module.Owner.GetModule<Quatatia.Park.ParkObjectDataProvider>().Id);
        }

        public override string CommandName {
            get { return "accelerate"+this._module.CommandBaseName; }
        }
    }
}
