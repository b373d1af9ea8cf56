/*
 * Shows one page icon. With no index the whole object is hidden; otherwise one of two child
 * objects shows whether this page is active. Setting either property refreshes it at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PagerIconViewModel : MonoBehaviour
{
    public GameObject PaagerIconActive;
    public GameObject PagerIconInActive;

    private int? index;

    public int? Index
    {
        get { return index; }
        set { index = value; Refresh(); }
    }

    private bool isActive;

    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; Refresh(); }
    }
    public void Refresh()
    {
        if (!Index.HasValue)
        {
            this.gameObject.SetActive(false);
            return;
        }
        PaagerIconActive.SetActive(IsActive);
        PagerIconInActive.SetActive(!IsActive);
        this.gameObject.SetActive(true);
    }
    public void JumpToPage()
    {
        // Sends JumpToPage, with this icon as the argument, upward from the parent; no error is
        // raised if nothing handles it.
        transform.parent.SendMessageUpwards("JumpToPage", this, SendMessageOptions.DontRequireReceiver);
    }
}
