namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Called when a requested animation clip has loaded, with null when its resource failed to load.
    /// </summary>
    public delegate void AnimationLoadedCallback(UnityEngine.AnimationClip clip);
}
