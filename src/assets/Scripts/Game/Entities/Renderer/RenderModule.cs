/*
 * Keeps an entity's named render states and tracks the current one. Setting State to a known name
 * that differs from the current one switches to it and publishes an EntityStateChangedMessage.
 * Setting the same name again instead replays its visual state and animation through the owner's
 * AnimationModule, if the owner has one. Unknown names are ignored, so the current state stays as
 * it was.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Park.Scripts;
using GalsaNia.Quatatia.Modules.Enclosures;

/// <summary>
/// One render state: RenderState is the lookup key, and the other fields are passed to
/// AnimationModule.
/// </summary>
public class MeshRenderInfo
{
    public string RenderState;
    public string VisualState;
    public string Animation;
    public string NextState;
    public string Effect;
    public bool Interruptable;
}

public class MeshRenderModule : IRenderModule
{
    MeshRenderInfo _currentState;
    List<MeshRenderInfo> _states;
    IMessageBus _messageBus;

    public MeshRenderModule(IMessageBus messageBus)
    {
        _states = new List<MeshRenderInfo>();
        _messageBus = messageBus;
    }

    public string SpriteName { get; set; }

    public string Layer { get; set; }

    public GameEntity Owner { get; set; }

    public GameObject PrefabInstance { get; set; }

    public string State
    {
        get
        {
            // Null until a known state has been set.
            return (_currentState != null) ? _currentState.RenderState : null;
        }

        set
        {
            if (HasState(value))
            {
                if (_currentState == null || _currentState.RenderState != value)
                {
                    // If two entries share a name, the first one added wins.
                    _currentState = _states.FirstOrDefault(each => each.RenderState == value);

                    _messageBus.Publish(new EntityStateChangedMessage(this, Owner));

                }
                else if (Owner.HasModule<AnimationModule>())
                {
                    if (_currentState.RenderState != null)
                    {
                        Owner.GetModule<AnimationModule>().SetVisualState(_currentState.VisualState, _currentState.NextState, true);
                    }
                    if (_currentState.Animation != null)
                    {
                        Owner.GetModule<AnimationModule>().PlayAnimation(_currentState.Animation, _currentState.NextState, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear scan by exact string match; a null argument matches an entry whose RenderState is
    /// null.
    /// </summary>
    public bool HasState(string state)
    {
        foreach (var stateEntry in _states)
        {
            if (stateEntry.RenderState == state) return true;
        }

        return false;
    }

    /// <summary>
    /// Duplicates are not rejected; HasState and the State setter use the first match.
    /// </summary>
    public void AddStateInfo(MeshRenderInfo stateInfo)
    {
        _states.Add(stateInfo);
    }

    /// <summary>
    /// Same scan as HasState; returns null when no entry has that name.
    /// </summary>
    public MeshRenderInfo GetStateInfo(string state)
    {
        foreach (var stateEntry in _states)
        {
            if (stateEntry.RenderState == state) return stateEntry;
        }

        return null;
    }
}
