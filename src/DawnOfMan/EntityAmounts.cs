/*
 * Counts amounts per entity type in two parallel lists, matching types by id, and turns the counts
 * into a string and back for saving.
 */
using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Amounts by entity type, in the order the types were first added; saved as "id:amount,...".
    /// The types are kept as EntityTypeRefs, so a save may be read before the types are loaded.
    /// </summary>
    public class EntityAmounts : StringSerializable
    {
        /// <summary>
        /// Index i of mTypes and of mAmounts describe the same entry; add and fromString keep both
        /// lists the same length.
        /// </summary>
        private List<EntityTypeRef<EntityType>> mTypes = new List<EntityTypeRef<EntityType>>();
        private List<int> mAmounts = new List<int>();

        public void add(EntityType entityType, int amount)
        {
            int index = indexOf(entityType);
            if (index < 0)
            {
                mTypes.Add(new EntityTypeRef<EntityType>(entityType));
                mAmounts.Add(amount);
            }
            else
            {
                // A type already present is matched by id and its amount is summed; a negative
                // amount subtracts.
                mAmounts[index] += amount;
            }
        }

        public int getAmount(EntityType entityType)
        {
            int index = indexOf(entityType);
            // A type not in the lists reads as 0.
            return index < 0 ? 0 : mAmounts[index];
        }

        private int indexOf(EntityType entityType)
        {
            for (int i = 0; i < mTypes.Count; i++)
            {
                if (mTypes[i].getId() == entityType.getId())
                {
                    return i;
                }
            }
            return -1;
        }

        public int getCount()
        {
            return mTypes.Count;
        }

        public EntityType getType(int index)
        {
            return mTypes[index].Value;
        }

        public int getAmount(int index)
        {
            return mAmounts[index];
        }

        public string toString()
        {
            List<string> entries = new List<string>();
            for (int i = 0; i < mTypes.Count; i++)
            {
                entries.Add(mTypes[i].getId() + ":" + mAmounts[i]);
            }
            return string.Join(",", entries);
        }

        public void fromString(string str)
        {
            mTypes.Clear();
            mAmounts.Clear();
            // Clears the lists first. Empty entries are skipped, so an empty string gives no
            // entries. Example: "x:3,y:5" yields x with 3 and y with 5.
            foreach (string entry in str.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(':');
                mTypes.Add(new EntityTypeRef<EntityType>(parts[0]));
                // An entry without ':' or with a non-integer amount throws, and any entries read
                // before it stay in the lists.
                mAmounts.Add(int.Parse(parts[1]));
            }
        }
    }
}
