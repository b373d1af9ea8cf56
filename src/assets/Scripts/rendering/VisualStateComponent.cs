/*
 * Shows or hides this object's renderer, and its collider if it has one, from the flags an entity
 * binding reports. UpdateVisibility turns both on only when every required flag is present and no
 * forbidden flag is. Awake caches the components, so it must run before the first UpdateVisibility
 * call.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class VisualStateComponent : MonoBehaviour, IVisualStateComponent
{
    /// <summary>
    /// Every listed flag must be present; an empty array requires nothing.
    /// </summary>
    public string[] RequiredStateFlags = new string[0];
    public string[] ForbiddenStateFlags = new string[0];

    private IVisualGameEntityBinding _entityBinding;
    private Renderer _meshRenderer;
    private Collider _collider;

    public void Awake()
    {
        _entityBinding = gameObject.GetComponentInParent<IVisualGameEntityBinding>();
        _meshRenderer = gameObject.GetComponent<Renderer>();
        _collider = gameObject.GetComponent<Collider>();
    }

    public void UpdateVisibility(IVisualGameEntityBinding entityBinding)
    {
        if (IsStateGiven(entityBinding))
        {
            _meshRenderer.enabled = true;
            // Only Renderer is required on the object, so the collider may be missing and is then
            // skipped.
            if (_collider != null)
            {
                _collider.enabled = true;
            }
        }
        else
        {
            _meshRenderer.enabled = false;
            if (_collider != null)
            {
                _collider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns false at the first missing required flag or the first present forbidden flag. With
    /// both arrays empty the result is true.
    /// </summary>
    private bool IsStateGiven(IVisualGameEntityBinding entityBinding)
    {
        foreach (var requiredStateFlag in RequiredStateFlags)
        {
            if (entityBinding.HasStateFlag(requiredStateFlag) == false)
            {
                return false;
            }
        }
        
        foreach (var requiredStateFlag in ForbiddenStateFlags)
        {
            if (entityBinding.HasStateFlag(requiredStateFlag) == true)
            {
                return false;
            }
        }

        return true;
    }
}
