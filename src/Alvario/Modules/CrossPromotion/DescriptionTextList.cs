using System;

namespace Alvario.Modules.CrossPromotion
{
    /// <summary>
    /// The feed list of the text menu; its text is set again even when the feed did not change.
    /// </summary>
    [Serializable]
    public class DescriptionTextList : JSONDataList
    {
    }
}
