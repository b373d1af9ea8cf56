/*
 * Links a rendered GameObject to its game entity and turns scene input into entity actions: click,
 * drag-over and drop become interactions on the entity's EntityInteractionModule, and player
 * trigger enter and exit are passed to every module that handles them. Entities without an
 * interaction module ignore clicks and drags and refuse drops.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Collision;
using GalsaNia.Quatatia.Modules.Interaction;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameEntityComponent : MonoBehaviour, IClickableSceneObject, IPlayerTriggerHandler, ISceneDropHandler
{
    /// <summary>
    /// Set by the render component right after the object is created; every handler here reads it,
    /// so it must be set before any input arrives.
    /// </summary>
    public virtual GameEntity GameEntity
    {
        get;
        set;
    }

    public bool MayDrop(PointerEventData pointerData)
    {
        // Refuses the drop unless the entity has an interaction module and that module allows it.
        return GameEntity.HasModule<EntityInteractionModule>() && GameEntity.GetModule<EntityInteractionModule>().MayDrop();
    }

    public void OnClicked()
    {
        if(GameEntity.HasModule<EntityInteractionModule>())
        {
            GameEntity.GetModule<EntityInteractionModule>().Interact(InteractionType.Click);
        }
    }

    public void OnDragOut(PointerEventData _draggedEventData)
    {
    }

    public void OnDragOver(PointerEventData _draggedEventData)
    {
        if (GameEntity.HasModule<EntityInteractionModule>())
        {
            GameEntity.GetModule<EntityInteractionModule>().Interact(InteractionType.DragOver);
        }
    }

    public bool OnDrop(PointerEventData eventData)
    {
        if(GameEntity.HasModule<EntityInteractionModule>())
        { 
            // The drop's result is whatever the module's Interact returns.
            return GameEntity.GetModule<EntityInteractionModule>().Interact(InteractionType.Drop);
        }

        return false;
    }

    public void OnPlayerEnterTrigger()
    {
        // Every module that implements IPlayerTriggerHandler gets the event, in the order
        // GetModules returns them.
        foreach (var each in GameEntity.GetModules<IPlayerTriggerHandler>())
        {
            each.OnPlayerEnterTrigger();
        }
    }

    public void OnPlayerExitTrigger()
    {
        foreach (var each in GameEntity.GetModules<IPlayerTriggerHandler>())
        {
            each.OnPlayerExitTrigger();
        }
    }

    public void OnPointerEnter()
    {
    }

    public void OnPointerExit()
    {
    }
}
