/*
 * Connects a park entity to its template and stored data record, and turns the creation, update
 * and removal of the entity into commands. Create and update first copy the owner's grid cell and
 * rotation into the data record, while removal skips that step. The command factory methods are
 * virtual so subclasses can supply other command types. The action name fields are not assigned
 * here and stay null unless a subclass sets them. The class also plays a default sound through the
 * owner's SoundModule and exposes the template id as both the template name and the object type.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using UnityEngine;
using Assets.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Park
{
    public class ParkObjectDataProvider : IGameEntityDataProvider, ITemplateNameProviderModule
    {
        protected VOParkObjectTemplate _template;
        VOParkObject _data;

        protected IBatchManager _batchManager;

        protected string removalAction, updateAction, createAction;

        protected string _defaultSound;

        GameEntityType _gameEntityType;

        /// <summary>
        /// The constructor is protected, so only subclasses can build a provider; it sets the
        /// default sound for the parameterless PlaySound to "ball_kick".
        /// </summary>
        protected ParkObjectDataProvider(GameEntity owner, VOParkObjectTemplate template, VOParkObject deco, GameEntityType type, IBatchManager batchManager)
        {
            _template = template;
            _data = deco;
            _gameEntityType = type;
            _batchManager = batchManager;
            Owner = owner;

            _defaultSound = "ball_kick";
        }

        public GameEntity Owner { get; set; }

        public VOParkObjectTemplate Template { get { return _template; } }
        public VOParkObject Data { get { return _data; } }

        public virtual string CreateAction { get { return createAction; } }

        #region Entity Crud

        public virtual void CommitEntityRemoval()
        {
            // Unlike the create and update paths, removal does not refresh the stored position
            // first.
            var rec = RemoveEntityCommand();
            rec.Execute();
        }

        protected virtual RemoveEntityCommand RemoveEntityCommand()
        {
            return new RemoveEntityCommand(removalAction, this);
        }

        public void CommitUpdate()
        {
            // Runs before the command is built, so Data holds the owner's current cell and
            // rotation when the command is created and executed.
            UpdatePosition();

            var uec = CreateUpdateCommand();
            uec.Execute();
        }

        protected virtual UpdateEntityCommand CreateUpdateCommand()
        {
            return new UpdateEntityCommand(updateAction, this);
        }

        public virtual void CommitEntityCreation()
        {
            UpdatePosition();

            var cec = CreateEntityCommand();
            cec.Execute();
        }

        protected virtual CreateEntityCommand CreateEntityCommand()
        {
            // Passes no action name, unlike the update and removal commands.
            return new CreateEntityCommand(this);
        }

        #endregion

        public virtual IUserProductInfo GetUserProductInfo()
        {
            return null;
        }

        protected void PlaySound(string soundName)
        {
            SoundModule soundmod = Owner.GetModule<SoundModule>();
            // Entities without a SoundModule play nothing instead of failing.
            if (soundmod != null)
            {
                soundmod.PlaySound(soundName);
            }
        }

        public void PlaySound()
        {
            PlaySound(_defaultSound);
        }

        public void UpdatePosition()
        {
            // Without an owner there is no placement to copy, so the record is left as it was.
            if (Owner == null)
                return;

            _data.cell_x = Owner.Spatial.Cell.X;
            _data.cell_y = Owner.Spatial.Cell.Y;
            _data.cell_z = Owner.Spatial.Cell.Z;
            _data.Rotation = Owner.Spatial.Rotation;
        }

        #region IGameEntityDataProvider interface implementation

        public string Id { get { return _data.Id; } }

        public GameEntityType GameEntityType { get { return _gameEntityType; } }

        #endregion

        #region ITemplateNameProviderModule interface implementation

        string ITemplateNameProviderModule.TemplateName
        {
            get
            {
                return _template.Id;
            }
        }

        #endregion


        public string GameObjectType
        {
            get
            {
                return _template.Id;
            }
        }

    }
}
