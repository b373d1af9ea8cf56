/*
 * Activates or deactivates an assigned GameObject by the same rule: every required flag present
 * and no forbidden flag present. With no object assigned, UpdateVisibility does nothing.
 */
using UnityEngine;

public class VisualStateComponentGameObject : MonoBehaviour, IVisualStateComponent
{
    public string[] RequiredStateFlags = new string[0];
    public string[] ForbiddenStateFlags = new string[0];

    /// <summary>
    /// May stay unassigned; both branches of UpdateVisibility check it for null.
    /// </summary>
    public GameObject VisualStateObject;

    public void UpdateVisibility(IVisualGameEntityBinding entityBinding)
    {
        if (!IsStateGiven(entityBinding) && VisualStateObject != null)
        {
            VisualStateObject.gameObject.SetActive(false);
        }
        else if (VisualStateObject != null)
        {
            VisualStateObject.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Any missing required flag or present forbidden flag gives false; empty arrays give true.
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
