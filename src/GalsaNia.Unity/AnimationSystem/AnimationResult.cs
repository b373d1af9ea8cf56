namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// How an animation (or the change to a visual state) ended.
    /// </summary>
    public enum AnimationResult
    {
        /// <summary>Played to its end (or the visual state was reached).</summary>
        Success,
        /// <summary>Cut off by another animation, a stop or another visual state.</summary>
        Abort,
        /// <summary>The controller holds no animation of that name.</summary>
        Failed
    }

    /// <summary>
    /// Told how an animation requested from an <see cref="AutoAnimationController"/> ended.
    /// </summary>
    public delegate void AnimationCompleteCallback(AnimationResult result);
}
