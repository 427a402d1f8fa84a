namespace DawnOfMan
{
    /// <summary>
    /// Plain stand-in: nothing is crafted in this build, so no production is predicted.
    /// </summary>
    public static class CraftQueue
    {
        public static EntityAmounts calculatePredictedProduction()
        {
            return new EntityAmounts();
        }
    }
}
