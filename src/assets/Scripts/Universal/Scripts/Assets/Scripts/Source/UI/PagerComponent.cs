/*
 * Forwards next and previous page requests to a PagerViewModel and copies its page label into a
 * Text every frame. Without a provider, nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagerComponent : MonoBehaviour
{
    public PagerViewModel ListProvider;
    public Text Label;


    public void OnNextPage()
    {
        if (ListProvider != null)
        {
            ListProvider.OnNextPage();
        }

    }

    public void OnPreviousPage()
    {
        if (ListProvider != null)
        {
            ListProvider.OnPreviousPage();
        }
    }

    void Update()
    {
        if (ListProvider != null)
        {
            Label.text = ListProvider.PageLabel;
        }
    }
}
