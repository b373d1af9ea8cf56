/*
 * Links one GameEntity to the visual state components in this object's hierarchy. Setting Entity
 * collects the entity's IVisualStateProvider modules, subscribes to their OnStateChanged events
 * and refreshes every IVisualStateComponent among the children at once. Each later change
 * refreshes them again. ClearEntity unsubscribes and resets, after which another entity may be
 * bound.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

public class VisualGameEntityBinding : MonoBehaviour, IVisualGameEntityBinding
{
    private GameEntity _entity;
    
    private IVisualStateProvider[] _visualStateModules;
    
    public GameEntity Entity
    {
        set
        {
            // A second entity can only be bound after ClearEntity; otherwise this throws.
            if (_entity != null)
            {
                throw new System.InvalidOperationException("VisualGameEntityBinding is not reusable");
            }

            this._entity = value;
            this.BindEntity();
        }
        get { return this._entity; }
    }

    public void ClearEntity()
    {
        if (_visualStateModules != null)
        {
            foreach (IVisualStateProvider visualStateModule in _visualStateModules)
            {
                // Unsubscribing stops providers from calling back into this binding after it is
                // cleared.
                visualStateModule.OnStateChanged -= OnVisualStateChanged;
            }
        }
        
        _entity = null;
        _visualStateModules = null;
    }

    private void BindEntity()
    {
        _visualStateModules = _entity.GetModules<IVisualStateProvider>().ToArray();

        foreach (IVisualStateProvider visualStateModule in _visualStateModules)
        {
            visualStateModule.OnStateChanged += OnVisualStateChanged;
        }

        OnVisualStateChanged();
    }

    private void OnVisualStateChanged()
    {
        // Looked up on every change, so components added later are included. The default overload
        // skips inactive objects.
        var c = GetComponentsInChildren<IVisualStateComponent>();
        foreach (IVisualStateComponent visualStateComponent in c)
        {
            visualStateComponent.UpdateVisibility(this);
        }
    }

    /// <summary>
    /// True if any provider reports the flag. Valid only while bound, since the provider array is
    /// null after ClearEntity.
    /// </summary>
    public bool HasStateFlag(string stateFlag)
    {
        foreach (IVisualStateProvider visualStateModule in _visualStateModules)
        {
            if (visualStateModule.HasVisualState(stateFlag))
            {
                return true;
            }
        }

        return false;
    }
}
