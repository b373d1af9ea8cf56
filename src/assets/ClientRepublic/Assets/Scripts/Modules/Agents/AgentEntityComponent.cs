/*
 * Game entity component that stores its entity and caches that entity's AgentModule whenever the
 * entity is assigned.
 */
namespace GalsaNia.Quatatia.Modules.Agents
{
    using GalsaNia.Core.Game.Entities;

    public class AgentEntityComponent : GameEntityComponent
    {
        #region Fields

        private GameEntity _entity;

        private AgentModule _agent;

        #endregion

        #region Public Properties

        public override GameEntity GameEntity
        {
            get
            {
                return this._entity;
            }

            set
            {
                this._entity = value;
                // The module is looked up once on assignment, and assigning null clears both
                // references.
                this._agent = this._entity == null ? null : this._entity.GetModule<AgentModule>();
            }
        }

        public AgentModule AgentModule
        {
            get
            {
                return this._agent;
            }
        }
        #endregion
    }
}
