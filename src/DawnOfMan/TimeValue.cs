namespace DawnOfMan
{
    /// <summary>
    /// A duration given in a unit; Value is in seconds, a game year being GameplayConstants.YearTime
    /// seconds. Data: `period = { amount = 1.5 unit = GameYear }`.
    /// </summary>
    public class TimeValue
    {
        public float Amount;
        public TimeUnit Unit;

        private TimeValue()
        {
        }

        public TimeValue(float amount, TimeUnit unit)
        {
            Amount = amount;
            Unit = unit;
        }

        public float Value
        {
            get { return Unit == TimeUnit.GameYear ? Amount * GameplayConstants.YearTime : Amount; }
        }
    }
}
