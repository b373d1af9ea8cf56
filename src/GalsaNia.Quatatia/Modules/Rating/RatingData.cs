namespace GalsaNia.Quatatia.Modules.Rating
{
    /// <summary>
    /// One star of the rating popup: its value and whether it is lit.
    /// </summary>
    public class RatingData
    {
        public RatingData(int rating)
        {
            Rating = rating;
        }

        public int Rating { get; private set; }

        public bool Active { get; set; }
    }
}
