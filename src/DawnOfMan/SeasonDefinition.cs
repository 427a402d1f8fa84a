namespace DawnOfMan
{
    /// <summary>
    /// A season of the year (data: Main/Seasons/seasons), passed to Entity.onSeasonStart.
    /// </summary>
    public class SeasonDefinition
    {
        public string Id;
        /// <summary>
        /// Degrees Celsius through the season.
        /// </summary>
        public float Temperature;
        /// <summary>
        /// Share of the year (the seasons' shares add up to 1).
        /// </summary>
        public float Duration;
    }
}
