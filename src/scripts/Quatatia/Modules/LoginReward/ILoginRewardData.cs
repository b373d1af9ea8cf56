namespace GalsaNia.Quatatia.Modules.LoginReward
{
    /// <summary>
    /// TemplateIds are ints, the same type as ILoginRewardTemplate.Id.
    /// </summary>
    public interface ILoginRewardData
    {
        /// <summary>
        /// The reward template ids
        /// </summary>
        int[] TemplateIds { get; }
    }
}
