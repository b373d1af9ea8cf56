/*
 * A factory for a set of entity kinds. It says whether it builds from a construction category,
 * lists templates and finds them by id or by object type, and creates entities from a template id
 * or from saved data.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Factories {
    public interface IQuataTiaEntityFactory {

        GameEntity CreateNewEntityByTemplateId(string templateId);

        bool BuildsFromConstructionCategory(ConstructionCategory category);
        VOParkObjectTemplate GetTemplate(string templateId);
        IEnumerable<VOParkObjectTemplate> GetTemplates();
        VOParkObjectTemplate GetTemplateByType(string gameObjectType);
        GameEntity CreateEntity(VOParkObject data);
    }
}
