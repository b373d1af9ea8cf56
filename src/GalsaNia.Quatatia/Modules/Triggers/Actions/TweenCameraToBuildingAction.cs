/*
 * Trigger action that finds the first building entity whose template id equals BuildingId and
 * starts the TweenTo coroutine for it through the shared coroutine starter. With no match it
 * returns without starting anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    public class TweenCameraToBuildingAction : VOAction
    {
        /// <summary>
        /// The Excel attributes tie the value to the identifier column of the buildings sheet. JSON
        /// stores it as building_id.
        /// </summary>
        [ExcelField("buildings","identifier"), TypeConverter(typeof(ExcelFieldConverter))]
        [JsonProperty("building_id")]
        public string BuildingId { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            var coroutine = ServiceLocator.Instance.GetService<ICoroutineStarter>();

            var entities = instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
            var ent = System.Linq.Enumerable.FirstOrDefault(entities, (e) =>
            {
                // Every entity of type BUILDINGS must carry a BuildingDataProvider, or this lookup
                // throws.
                var deco = e.GetModule<BuildingDataProvider>();
                return deco.Template.Id == BuildingId;
            });
            if (ent == null)
            {
                return;
            }

            coroutine.StartCoroutine(TweenTo(ent));
        }

        private IEnumerator TweenTo(Core.Game.Entities.GameEntity entity)
        {
            yield break;
        }
    }
}
