using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// An entity type saved as its id. The id is resolved through EntityTypeManager on first use,
    /// so a reference may be read before the types are loaded.
    /// </summary>
    public struct EntityTypeRef<T> : StringSerializable where T : EntityType
    {
        private string mId;
        private T mValue;

        public EntityTypeRef()
        {
        }

        public EntityTypeRef(string id)
        {
            mId = id;
        }

        public EntityTypeRef(EntityType value)
        {
            Value = value as T;
        }

        public T Value
        {
            get
            {
                if (mValue == null && mId != null)
                {
                    mValue = EntityTypeManager.CurrentInstance.findById(mId) as T;
                }
                return mValue;
            }
            set
            {
                mValue = value;
                mId = value != null ? value.getId() : null;
            }
        }

        public string getId()
        {
            return mId;
        }

        public string toString()
        {
            return mId ?? string.Empty;
        }

        public void fromString(string str)
        {
            mId = str;
            mValue = null;
        }
    }
}
