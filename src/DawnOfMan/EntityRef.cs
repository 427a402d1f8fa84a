/*
 * toString writes the id and fromString parses it back and drops the cached object; the getter
 * then resolves lazily and caches the result, so reading Value works only once
 * EntityManager.CurrentInstance holds the loaded entities. Id 0 stands for null, which spawned
 * ids, starting at 1, never use.
 */
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// A reference to an entity, saved as its id and resolved again through the entity manager.
    /// </summary>
    public class EntityRef<T> : StringSerializable where T : Entity
    {
        private T mValue;
        private int mId;

        public EntityRef()
        {
        }

        public EntityRef(T value)
        {
            Value = value;
        }

        public T Value
        {
            get
            {
                if (mValue == null && mId > 0)
                {
                    mValue = EntityManager.CurrentInstance.findEntity(mId) as T;
                }
                return mValue;
            }
            set
            {
                mValue = value;
                mId = value != null ? value.getId() : 0;
            }
        }

        public string toString()
        {
            return mId.ToString();
        }

        public void fromString(string str)
        {
            mId = int.Parse(str);
            mValue = null;
        }
    }
}
