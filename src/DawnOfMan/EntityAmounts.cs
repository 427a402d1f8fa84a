using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Amounts by entity type, in the order the types were first added; saved as "id:amount,...".
    /// </summary>
    public class EntityAmounts : StringSerializable
    {
        private List<EntityType> mTypes = new List<EntityType>();
        private List<int> mAmounts = new List<int>();

        public void add(EntityType entityType, int amount)
        {
            int index = mTypes.IndexOf(entityType);
            if (index < 0)
            {
                mTypes.Add(entityType);
                mAmounts.Add(amount);
            }
            else
            {
                mAmounts[index] += amount;
            }
        }

        public int getAmount(EntityType entityType)
        {
            int index = mTypes.IndexOf(entityType);
            return index < 0 ? 0 : mAmounts[index];
        }

        public int getCount()
        {
            return mTypes.Count;
        }

        public EntityType getType(int index)
        {
            return mTypes[index];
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
            foreach (string entry in str.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(':');
                add(EntityTypeManager.CurrentInstance.findById(parts[0]), int.Parse(parts[1]));
            }
        }
    }
}
