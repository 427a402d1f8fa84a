/*
 * Defines entity types as plain data objects whose public fields are filled from the type data,
 * each read back through a getter. EntityType gives the id, the display name from StringList, a
 * lazily loaded icon and the flag test; PhysicalEntityType adds the model, slots and storage data
 * that the entity manager reads for capacities and stores. Resource, animal, human, tech,
 * structure and transport types add the fields their entities need, and BuildableType groups the
 * two kinds that can be built.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// A kind of entity as shipped in Main/EntityTypes/entity_types. Its name is the string of its
    /// id, its icon Main/Icons/icon_&lt;id&gt;.
    /// </summary>
    public class EntityType
    {
        public string Id;
        public EntityFlags Flags;

        /// <summary>
        /// Loaded on the first getIcon and cached; a failed load leaves it null, so the next call
        /// tries again.
        /// </summary>
        private Texture2D mIcon;

        public string getId()
        {
            return Id;
        }

        public string getName()
        {
            return StringList.get(Id);
        }

        public Texture2D getIcon()
        {
            if (mIcon == null)
            {
                mIcon = ResourceUtil.load<Texture2D>("Main/Icons/icon_" + Id);
            }
            return mIcon;
        }

        public bool hasAnyFlag(EntityFlags flags)
        {
            // True when the two masks share a bit: Flags A|B asked for B|C gives true, asked for C
            // alone gives false.
            return (Flags & flags) != 0;
        }

        public override string ToString()
        {
            return Id;
        }
    }

    /// <summary>
    /// A type whose entities exist in the world; the prefab is Main/Models/&lt;id&gt;.
    /// </summary>
    public class PhysicalEntityType : EntityType
    {
        public int Knowledge;
        public StorageCategory StorageCategory;
        public float DurabilityFactor = 1f;
        /// <summary>
        /// Defaults to empty rather than null, so getCapacity can loop over it for any type the
        /// data gives no slots.
        /// </summary>
        public SlotDefinition[] Slots = new SlotDefinition[0];
        /// <summary>
        /// No default: stays null when the data gives none.
        /// </summary>
        public StorageRestriction[] StorageRestrictions;

        private GameObject mModel;

        public GameObject getModel()
        {
            if (mModel == null)
            {
                // Same lazy caching as getIcon, through Unity's Resources.Load.
                mModel = Resources.Load<GameObject>("Main/Models/" + Id);
            }
            return mModel;
        }

        public int getKnowledge()
        {
            return Knowledge;
        }

        public StorageCategory getStorageCategory()
        {
            return StorageCategory;
        }

        public float getDurabilityFactor()
        {
            return DurabilityFactor;
        }

        public SlotDefinition[] getSlotDefinitions()
        {
            return Slots;
        }

        public StorageRestriction[] getStorageRestrictions()
        {
            return StorageRestrictions;
        }
    }

    public class ResourceType : PhysicalEntityType
    {
        public static readonly SubCategory[] FoodSubCategories = { SubCategory.Meat, SubCategory.Plants };
        public static readonly SubCategory[] ToolSubCategories = { SubCategory.Tools, SubCategory.Weapons };

        /// <summary>
        /// Count is the value when the data sets none.
        /// </summary>
        public SubCategory SubCategory = SubCategory.Count;
        public SuperCategory SuperCategory = SuperCategory.Count;
        /// <summary>
        /// Indexed by ResourceAttribute.
        /// </summary>
        public int[] Attributes = new int[(int)ResourceAttribute.Count];
        /// <summary>
        /// Count: never forced into a trader's products.
        /// </summary>
        public Era ForceTraderEra = Era.Count;
        public Era MinTradeEra;
        /// <summary>
        /// Defaults to Count, so with no value in the data the upper bound is Count itself.
        /// </summary>
        public Era MaxTradeEra = Era.Count;
        public Era OutfitEra;
        public OutfitColorSet OutfitColorSet;

        public SubCategory getSubCategory()
        {
            return SubCategory;
        }

        public SuperCategory getSuperCategory()
        {
            return SuperCategory;
        }

        public int getAttribute(ResourceAttribute attribute)
        {
            // Indexed by the enum's value; ResourceAttribute.Count itself lies past the end of the
            // array.
            return Attributes[(int)attribute];
        }

        public int getMaxAttribute()
        {
            // Starts at 0, so all-negative attributes give 0; {2, 5, 1} gives 5.
            int max = 0;
            for (int i = 0; i < Attributes.Length; i++)
            {
                max = Mathf.Max(max, Attributes[i]);
            }
            return max;
        }

        public Era getForceTraderEra()
        {
            return ForceTraderEra;
        }

        public bool isTradeable()
        {
            return !hasAnyFlag(EntityFlags.Untradeable);
        }

        public bool isValidTradeEra(Era era)
        {
            // Both bounds count: an era equal to MinTradeEra or MaxTradeEra passes.
            return era >= MinTradeEra && era <= MaxTradeEra;
        }

        public Era getOutfitEra()
        {
            return OutfitEra;
        }

        /// <summary>
        /// Null unless the outfit has colours of its own.
        /// </summary>
        public OutfitColorSet getOutfitColorSet()
        {
            return OutfitColorSet;
        }
    }

    public class AnimalType : PhysicalEntityType
    {
        public AnimalEnvironmentType EnvironmentType;
        /// <summary>
        /// Both refs start empty and are filled from the data; the getters return their resolved
        /// Value.
        /// </summary>
        public EntityTypeRef<TechType> DomesticationTech = new EntityTypeRef<TechType>();
        public EntityTypeRef<AnimalType> DomesticatedVariant = new EntityTypeRef<AnimalType>();
        public float PullSpeedFactorBonus;

        public AnimalEnvironmentType getEnvironmentType()
        {
            return EnvironmentType;
        }

        public TechType getDomesticationTech()
        {
            return DomesticationTech.Value;
        }

        public AnimalType getDomesticatedVariant()
        {
            return DomesticatedVariant.Value;
        }

        public float getPullSpeedFactorBonus()
        {
            return PullSpeedFactorBonus;
        }
    }

    public class HumanType : PhysicalEntityType
    {
        /// <summary>
        /// Indexed by Era; later eras use the last set.
        /// </summary>
        public OutfitColorSet[] OutfitColorSets;

        /// <summary>
        /// The prefab Main/Models/&lt;id&gt;/&lt;Age&gt;&lt;Gender&gt;&lt;outfit&gt;, e.g. Main/Models/human/AdultMaleWool.
        /// </summary>
        public GameObject getModel(Age age, Gender gender, string outfit)
        {
            // Not cached: every call loads again through Resources.Load.
            return Resources.Load<GameObject>("Main/Models/" + Id + "/" + age + gender + outfit);
        }

        public OutfitColorSet getOutfitColorSet(Era era)
        {
            // The clamp in numbers: with 3 sets, era index 5 reads index 2; an empty array would
            // give index -1.
            return OutfitColorSets[Mathf.Min((int)era, OutfitColorSets.Length - 1)];
        }
    }

    public class TechType : EntityType
    {
        public Era Era;
        public int KnowledgeRequired;

        public Era getEra()
        {
            return Era;
        }

        public int getKnowledgeRequired()
        {
            return KnowledgeRequired;
        }
    }

    public class BuildableType : PhysicalEntityType
    {
    }

    public class StructureType : BuildableType
    {
        /// <summary>
        /// Seconds before the structure restores a resident's morale again.
        /// </summary>
        public float MoraleRestoreCooldown;

        public float getMoraleRestoreCooldown()
        {
            return MoraleRestoreCooldown;
        }
    }

    public class TransportType : BuildableType
    {
        /// <summary>
        /// Defaults: one attachment, full speed when empty, half speed when full.
        /// </summary>
        public int MaxAttachments = 1;
        public float EmptySpeedFactor = 1f;
        public float FullSpeedFactor = 0.5f;

        public int getMaxAttachments()
        {
            return MaxAttachments;
        }

        public float getEmptySpeedFactor()
        {
            return EmptySpeedFactor;
        }

        public float getFullSpeedFactor()
        {
            return FullSpeedFactor;
        }
    }

    /// <summary>
    /// Only named by the files (GameValue's continuous recipe count); no data ships recipes.
    /// </summary>
    public class Recipe : EntityType
    {
    }
}
