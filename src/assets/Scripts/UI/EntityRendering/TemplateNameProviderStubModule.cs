/*
 * An entity module that reports a fixed entity type and template name given at construction.
 * UIGameEntityRenderer attaches it to preview entities so they answer template-name queries with
 * the id they were built from. The type may be null, as it is for avatars. Owner is a plain
 * property for the entity side to set.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Scripts.UI
{
    public class TemplateNameProviderStubModule : IGameEntityModule, ITemplateNameProviderModule
    {
        GameEntityType _type;
        string _templateIdentifier;

        public TemplateNameProviderStubModule( GameEntityType type, string templateIdentifier )
        {
            _type = type;
            _templateIdentifier = templateIdentifier;
        }

        public GameEntityType GameEntityType
        {
            get { return _type; }
        }

        public GameEntity Owner {
            get;
            set;
        }

        public string TemplateName
        {
            get { return _templateIdentifier; }
        }
    }
}
