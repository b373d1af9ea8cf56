/*
 * The central entry point for building park entities. An entity is built from a construction plan,
 * from saved VOParkObject data, or from a template id and data type. The data and template id
 * routes each have one method that only creates the entity and one that also adds it. It also
 * resolves templates from plans and finds factories by entity type or generic type.
 */
using System; 
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park {
    public interface IFactoryManager {
        /// <summary>
        /// data is optional and defaults to null, so a plan alone is enough.
        /// </summary>
        GameEntity CreateNewEntityFromPlan(IConstructionPlan plan, VOParkObject data = null);

        GameEntity CreateEntity(VOParkObject data);
        GameEntity CreateEntityAndAdd(VOParkObject data);

        GameEntity CreateNewEntityAndAdd(string templateId, Type dataType);
        GameEntity CreateNewEntity(string templateId, Type dataType);
        
        VOParkObjectTemplate GetTemplateByPlan(IConstructionPlan plan);
        IQuataTiaEntityFactory GetFactoryByEntityType(GameEntityType gameEntityType);
        T GetFactory<T>();

        IEnumerable<IQuataTiaEntityFactory> Factories { get; }
    }
}
