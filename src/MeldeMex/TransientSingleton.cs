namespace MeldeMex
{
    /// <summary>
    /// Single instance that lives as long as its owner keeps it: the newest one constructed is
    /// current until it is destroyed.
    /// </summary>
    public class TransientSingleton<T> where T : TransientSingleton<T>
    {
        public static T CurrentInstance { get; private set; }

        protected TransientSingleton()
        {
            CurrentInstance = (T)this;
        }

        public virtual void destroy()
        {
            if (CurrentInstance == this)
            {
                CurrentInstance = null;
            }
        }
    }
}
