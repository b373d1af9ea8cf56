/*
 * Template-driven entity factory. CreateNewEntityByTemplateId builds a fresh data record and seeds
 * it through ModifyData, while CreateEntity(TData) restores saved data. Both paths end in the
 * virtual CreateEntity, which returns null when no definition is registered for the template.
 * Otherwise it builds the renderer, spatial module and modules, sets the entity visible, and calls
 * ModifyEntity last. Subclasses customise the process through CreateSpatial, ModifyData,
 * AddModules and ModifyEntity. TemplateRepository holds the templates, and its list must be filled
 * through SetTemplates before any lookup.
 */
namespace GalsaNia.Quatatia.Park.Factories
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using GalsaNia.Core.Game.Entities;
  using GalsaNia.Core.Game.Entities.Modules;
  using GalsaNia.Core.Messages;
  using GalsaNia.Quatatia.Helper;
  using GalsaNia.Quatatia.Modules.Construction;
  using GalsaNia.Quatatia.Modules.Dialogues;
  using GalsaNia.Quatatia.Modules.Interaction;
  using GalsaNia.Quatatia.Modules.Mongo;
  using GalsaNia.Quatatia.Modules.Sound;
  using GalsaNia.Quatatia.Modules.Unlocking;
  using GalsaNia.Quatatia.ValueObjects;
  using GalsaNia.Quatatia.WebServices.Batches;
  using GalsaNia.Quatatia.Park.EntityModules;
  using global::Assets.Quatatia.Park.Factories;

  /// <summary>
  /// The new() constraint on TData lets CreateNewEntityByTemplateId build an empty record.
  /// </summary>
  public class GenericFactory<TTemplate, TData> : IQuataTiaEntityFactory, IGameObjectDefinitionRepository where TTemplate : VOParkObjectTemplate where TData : VOParkObject, new()
  {
    protected IMessageBus _messageBus;
    protected string _layerName = "GameObject";
    private string _resourcePrefix;
    protected Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;
    protected IBatchManager _executionBatchManager;
    private TemplateRepository<TTemplate> _templates;
    protected ISoundManager _soundManager;
    protected IDialogueManager _dialogueManager;
    protected IInstanceManager _instanceManager;
    protected IUnlockManager _unlockManger;

    public GenericFactory(IMessageBus messageBus, string resourcePrefix, IBatchManager executionBatchManager, ISoundManager soundManager, IDialogueManager dialogueManager, IInstanceManager instanceManager, IUnlockManager unlockManager)
    {
      _messageBus = messageBus;
      _resourcePrefix = resourcePrefix;
      _executionBatchManager = executionBatchManager;
      _gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
      _templates = new TemplateRepository<TTemplate>();
      _soundManager = soundManager;
      _dialogueManager = dialogueManager;
      _instanceManager = instanceManager;
      _unlockManger = unlockManager;
    }

    public TemplateRepository<TTemplate> Templates
    {
      get
      {
        return _templates;
      }
    }

    public void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def)
    {
      _gameObjectDefinitions[id] = def;
    }

    public GameObjectDefinition GetGameObjectDefinition(string id)
    {
      return _gameObjectDefinitions[id];
    }

    public virtual bool BuildsFromConstructionCategory(ConstructionCategory category)
    {
      return false;
    }

    public GameEntity CreateNewEntityByTemplateId(string templateId)
    {
      // Throws KeyNotFoundException when no template matches, so an unknown id never reaches the
      // inner CreateEntity.
      var template = _templates.GetTemplate(templateId.ToString());

      if (template == null)
      {
        throw new KeyNotFoundException("No template found for template id " + templateId);
      }

      // A fresh record gets a new id, rotation 0 and scale 1. Its cell coordinates keep their
      // default values.
      return CreateEntity(template, new TData() { Id = MongoId.CreateNew(), Rotation = 0, Scale = 1 }, true);
    }

    public GameEntity CreateEntity(TData data)
    {
      var template = _templates.GetTemplate(data.TemplateId);

      if (template == null)
      {
        throw new KeyNotFoundException("No template found for template id " + data.TemplateId);
      }

      return CreateEntity(template, data, false);
    }

    public virtual GameEntity CreateEntity(TTemplate template, TData data, bool isNew = false)
    {
      // A missing definition yields null rather than an exception, so both public creation paths
      // can return null.
      if (!_gameObjectDefinitions.ContainsKey(template.Id))
      {
        return null;
      }

      // ModifyData runs before any module is built, so AddModules already sees the seeded data.
      if (isNew)
      {
        ModifyData(template, data);
      }

      var gameObjectDefinition = _gameObjectDefinitions[template.Id];

      var entity = new GameEntity();
      entity.Renderer = new MeshRenderModule(_messageBus);
      entity.Renderer.SpriteName = _resourcePrefix + "." + template.Id;
      entity.Renderer.Layer = _layerName;

      entity.Spatial = CreateSpatial(entity);
      // The occupation is cloned so the entity's spatial changes do not alter the shared
      // definition.
      entity.Spatial.Init(data.cell_x, data.cell_y, gameObjectDefinition.occupation.Clone(), data.cell_z);
      entity.Spatial.Scale = data.Scale;
      entity.Spatial.Rotation = data.Rotation;

      entity.AddModule(gameObjectDefinition);

      AddModules(entity, template, data, gameObjectDefinition);

      // The entity is set visible after all modules are added and before ModifyEntity runs.
      entity.CurrentState = GameEntityState.Visible;

      ModifyEntity(entity, data);

      return entity;
    }

    protected virtual ISpatialModule CreateSpatial(GameEntity ent)
    {
      return new SpatialModule(ent);
    }

    protected virtual void ModifyData(TTemplate template, TData data)
    {
    }

    protected virtual void ModifyEntity(GameEntity entity, TData data)
    {
    }

    protected virtual void AddModules(GameEntity entity, TTemplate template, TData data, GameObjectDefinition gameObjectDefinition)
    {
      entity.AddModule(new SpatialStatePublisherModule(_messageBus));
      entity.AddModule(new SoundModule(_soundManager));

      // Each definition component becomes one render-state entry that maps a state to its visual
      // state, animation, follow-up state and effect.
      foreach (var component in gameObjectDefinition.Components)
      {
        var r = new MeshRenderInfo();
        r.RenderState = component.state;
        r.VisualState = component.visualstate;
        r.Animation = component.animation;
        r.NextState = component.animationcompletestate;
        r.Effect = component.effect;

        ((MeshRenderModule)entity.Renderer).AddStateInfo(r);
      }

      entity.AddModule(new EntityInteractionModule(entity, _messageBus, _instanceManager, _unlockManger));
    }

    public IEnumerable<VOParkObjectTemplate> GetTemplates()
    {
      return Templates.GetTemplates().Cast<VOParkObjectTemplate>();
    }

    public VOParkObjectTemplate GetTemplate(string templateId)
    {
      return Templates.GetTemplate(templateId.ToString());
    }

    public VOParkObjectTemplate GetTemplateByType(string gameObjectType)
    {
      return Templates.GetTemplateByType(gameObjectType);
    }

    /// <summary>
    /// The cast throws InvalidCastException when the record is not a TData.
    /// </summary>
    public GameEntity CreateEntity(VOParkObject data)
    {
      return CreateEntity((TData)data);
    }
  }

  /// <summary>
  /// The list starts null. GetTemplate, GetTemplates and GetTemplateByType rely on SetTemplates
  /// having been called first.
  /// </summary>
  public class TemplateRepository<TTemplate>
    where TTemplate : VOParkObjectTemplate
  {
    protected List<TTemplate> templates;

    public TemplateRepository()
    {
    }

    public TTemplate GetTemplate(string id)
    {
      for (var i = 0; i < templates.Count; i++)
      {
        var template = templates[i];

        // Compares the id's Value with the requested string using ordinal equality.
        if (string.Equals(template.Id.Value, id))
        {
          return template;
        }
      }

      return null;
    }

    public IEnumerable<TTemplate> GetTemplates()
    {
      return templates;
    }

    public TTemplate GetTemplateByType(string gameObjectType)
    {
      foreach (var template in templates)
      {
        if (template.Id.Equals(gameObjectType))
        {
          return template;
        }
      }

      return null;
    }

    internal void SetTemplates(IEnumerable<TTemplate> newTemplates)
    {
      // Accepts new templates only while the list is null or empty. Later calls are ignored until
      // ClearTemplates empties it.
      if (templates == null || templates.Count == 0)
      {
        templates = newTemplates.ToList();
      }
    }

    internal void ClearTemplates()
    {
      if (templates != null)
      {
        // Clear keeps the same list instance. Its count of zero lets the next SetTemplates replace
        // it.
        templates.Clear();
      }
    }

    /// <summary>
    /// Merges in place, matching on id. Old templates with a match get the new template's
    /// properties copied onto them, so existing references stay valid. Old templates without a
    /// match are removed, and new ones without a match are appended. For example, old {a, b} with
    /// new {b, c} yields {b (updated), c}.
    /// </summary>
    private void UpdateOrExtendTemplates(List<TTemplate> oldTemplates, IEnumerable<TTemplate> newTemplates)
    {
      List<TTemplate> updatedTemplates = new List<TTemplate>();
      foreach (var template in oldTemplates)
      {
        TTemplate newTemplate = newTemplates.FirstOrDefault(t => t.Id == (string)template.Id);

        if (newTemplate != null)
        {
          Reflection.CopyProperties(newTemplate, template);
          updatedTemplates.Add(template);
        }
      }

      // Remove removed templates
      oldTemplates.RemoveAll(t => newTemplates.FirstOrDefault(u => u.Id == (string)t.Id) == null);

      // Add new templates
      IEnumerable<TTemplate> extender = newTemplates.Where(t => updatedTemplates.FirstOrDefault(u => u.Id == (string)t.Id) == null);
      // Only the new templates that did not update an existing one are appended.
      oldTemplates.AddRange(extender);
    }
  }
}
