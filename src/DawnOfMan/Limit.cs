/*
 * A stock limit stores only an index into the parallel Values and Options tables, so the numeric
 * cap and the label shown for it always come from the same position. The last entry, int.MaxValue
 * shown as "-", is the default. A limit targets either an entity type or, with EntityType left
 * null, a sub category; the icon and the tooltip both pick their source by that null test.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The player's stock limit of an entity type, or of a resource sub category (EntityType null);
    /// the value is one of Values, chosen by index.
    /// </summary>
    public class Limit
    {
        /// <summary>
        /// Values and Options must keep the same length and order, since LimitIndex indexes both;
        /// an index outside 0 to 7 throws in getValue and getTooltip.
        /// </summary>
        public static readonly int[] Values = { 0, 5, 10, 25, 50, 100, 250, int.MaxValue };
        public static readonly string[] Options = { "0", "5", "10", "25", "50", "100", "250", "-" };

        public EntityTypeRef<EntityType> EntityType = new EntityTypeRef<EntityType>();
        public SubCategory SubCategory = SubCategory.Count;
        /// <summary>
        /// Starts at the last index, so a new limit allows int.MaxValue.
        /// </summary>
        public int LimitIndex = Values.Length - 1;

        private Limit()
        {
        }

        public Limit(EntityType entityType)
        {
            EntityType.Value = entityType;
        }

        public Limit(SubCategory subCategory)
        {
            SubCategory = subCategory;
        }

        public EntityType getEntityType()
        {
            return EntityType.Value;
        }

        public SubCategory getSubCategory()
        {
            return SubCategory;
        }

        public int getValue()
        {
            return Values[LimitIndex];
        }

        public int getValueOptionIndex()
        {
            return LimitIndex;
        }

        public void setLimitIndex(int index)
        {
            // Stored as given with no range check; it is only read back through Values and
            // Options.
            LimitIndex = index;
        }

        public Texture2D getIcon()
        {
            // The entity type's icon is used when one is set, else the sub category's icon from
            // GlobalResources.
            return getEntityType() != null ? getEntityType().getIcon() : GlobalResources.getCategoryIcon(SubCategory);
        }

        public string getTooltip()
        {
            string name = getEntityType() != null ? getEntityType().getName() : StringList.get("sub_category_" + Util.camelCaseToLowerCase(SubCategory.ToString()));
            return StringList.get("tooltip_limit", name, Options[LimitIndex]);
        }
    }
}
