/*
 * Generic mutable pair with public fields and getters; the parameterless constructor leaves both
 * fields at their type defaults.
 */
namespace MeldeMex
{
    public class Pair<T, U>
    {
        public T mFirst;
        public U mSecond;

        public Pair()
        {
        }

        public Pair(T first, U second)
        {
            mFirst = first;
            mSecond = second;
        }

        public T getFirst()
        {
            return mFirst;
        }

        public U getSecond()
        {
            return mSecond;
        }
    }
}
