/*
 * Keeps entities through EntityRefs so the list can be written out as ids and read back. The
 * indexer and indexOf resolve each ref's Value at the time they are used.
 */
using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// A list of entities, saved as their ids joined by commas.
    /// </summary>
    public class EntityList<T> : StringSerializable where T : Entity
    {
        private List<EntityRef<T>> mEntities = new List<EntityRef<T>>();

        public EntityList()
        {
        }

        /// <summary>
        /// Copies by resolving each entity of the other list and wrapping it in a new ref, so later
        /// adds and removes on one list do not touch the other.
        /// </summary>
        public EntityList(EntityList<T> other)
        {
            for (int i = 0; i < other.Count; i++)
            {
                add(other[i]);
            }
        }

        public int Count
        {
            get { return mEntities.Count; }
        }

        public T this[int index]
        {
            get { return mEntities[index].Value; }
        }

        /// <summary>
        /// Duplicates are allowed; nothing checks whether the entity is already in the list.
        /// </summary>
        public void add(T entity)
        {
            mEntities.Add(new EntityRef<T>(entity));
        }

        public void removeAt(int index)
        {
            mEntities.RemoveAt(index);
        }

        public bool remove(T entity)
        {
            int index = indexOf(entity);
            if (index >= 0)
            {
                // Only the first match is removed.
                removeAt(index);
            }
            return index >= 0;
        }

        public int indexOf(T entity)
        {
            for (int i = 0; i < mEntities.Count; i++)
            {
                // Compares resolved entities with ==, resolving every ref up to the match.
                if (mEntities[i].Value == entity)
                {
                    return i;
                }
            }
            return -1;
        }

        public void clear()
        {
            mEntities.Clear();
        }

        public string toString()
        {
            string[] ids = new string[mEntities.Count];
            for (int i = 0; i < mEntities.Count; i++)
            {
                ids[i] = mEntities[i].toString();
            }
            return string.Join(",", ids);
        }

        public void fromString(string str)
        {
            mEntities.Clear();
            // Clears the list first. Empty ids are skipped, so an empty string gives an empty
            // list, and each id is handed to EntityRef.fromString.
            foreach (string id in str.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
            {
                EntityRef<T> entityRef = new EntityRef<T>();
                entityRef.fromString(id);
                mEntities.Add(entityRef);
            }
        }
    }
}
