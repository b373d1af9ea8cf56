// Stands in for the MobileNative sharing plug-in: there is no native share sheet here, so sharing an image
// does nothing; MobileNativeBehaviour is the plug-in's object that runs its coroutines.
using UnityEngine;

public static class MobileNative
{
    public static void ShareImage(Texture2D image, string text)
    {
    }
}

public class MobileNativeBehaviour : MonoBehaviour
{
    private static MobileNativeBehaviour _instance;

    public static MobileNativeBehaviour instance
    {
        get
        {
            if (_instance == null)
            {
                var host = new GameObject("MobileNative");
                _instance = host.AddComponent<MobileNativeBehaviour>();
            }

            return _instance;
        }
    }
}
