/*
 * Enumerations used by entity types; each trailing Count sizes a per-value array, as
 * ResourceAttribute does for ResourceType.Attributes.
 */
namespace DawnOfMan
{
    public enum SlotType
    {
        Animal,
        AnimalFood,
        Clothing,
        Food,
        Human,
        Resource,
        Rock,
        SingleResource,
        Tool,
        Wood,
        Count
    }

    public enum StorageCategory
    {
        None,
        Wood,
        Rock
    }

    public enum ResourceAttribute
    {
        Butchering,
        Fighting,
        Hunting,
        Count
    }
}
