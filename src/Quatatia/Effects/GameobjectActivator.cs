/*
 * Activates Target once ActivationDelay seconds have passed after Start, using a coroutine; if
 * Target is unset, nothing happens.
 */
using System.Collections;
using UnityEngine;

public class GameobjectActivator : MonoBehaviour
{

    public GameObject Target;
    public float ActivationDelay;

    void Start()
    {
        if(Target != null)
        {
            StartCoroutine(ActivateAfterDelay(ActivationDelay));
        }
    }

    private IEnumerator ActivateAfterDelay(float delay)
    {
        // WaitForSeconds runs on scaled time, so the delay stretches or pauses with
        // Time.timeScale.
        yield return new WaitForSeconds(delay);
        Target.SetActive(true);
    }
}
