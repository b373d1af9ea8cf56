/*
 * Copies the inspector TimeScale, from 0 to 10, into Unity's global Time.timeScale every frame.
 */
using UnityEngine;

public class TimeScaler : MonoBehaviour
{
    [Range(0, 10)] public float TimeScale = 1.0f;

	void Start () {
	    
	}
	
	void Update () {
	    Time.timeScale = TimeScale;
	}
}
