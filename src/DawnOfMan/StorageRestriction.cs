/*
 * Represents one storage restriction as either a whole super category or a single resource type,
 * with SuperCategory.Count marking the single-type form. It converts to and from strings, compares
 * itself with other restrictions, tests entity types, and supplies tooltip text and an icon for
 * either form.
 */
using System;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
public class StorageRestriction : StringSerializable
{
    EntityTypeRef<ResourceType> mEntityType;
    SuperCategory mSuperCategory = SuperCategory.Count;

    public void fromString(string str)
    {
        // A string naming a SuperCategory member becomes a category restriction; any other string
        // is taken as a resource type id.
        if (Enum.IsDefined(typeof(SuperCategory), str))
        {
            mSuperCategory = (SuperCategory)Enum.Parse(typeof(SuperCategory), str);
        }
        else
        {
            mEntityType = new EntityTypeRef<ResourceType>(str);
        }
    }

    public string toString()
    {
        if (mSuperCategory != SuperCategory.Count)
        {
            return mSuperCategory.ToString();
        }
        return mEntityType.Value.getId();
    }

    public override string ToString()
    {
        return toString();
    }

    /// <summary>
    /// A category restriction never matches a type restriction, even when that type belongs to the
    /// category.
    /// </summary>
    public bool matches(StorageRestriction storageRestriction)
    {
        if (mSuperCategory != SuperCategory.Count && storageRestriction.mSuperCategory != SuperCategory.Count)
        {
            return mSuperCategory == storageRestriction.mSuperCategory;
        }
        if (mSuperCategory == SuperCategory.Count && storageRestriction.mSuperCategory == SuperCategory.Count)
        {
            return mEntityType.Value == storageRestriction.mEntityType.Value;
        }
        return false;
    }

    /// <summary>
    /// In category mode only ResourceTypes of that super category pass, and all other entity types
    /// are rejected.
    /// </summary>
    public bool isAllowed(EntityType entityType)
    {
        if (mSuperCategory == SuperCategory.Count)
        {
            return mEntityType.Value == entityType;
        }

        ResourceType resourceType = entityType as ResourceType;
        if (resourceType != null)
        {
            return resourceType.getSuperCategory() == mSuperCategory;
        }
        return false;
    }

    public string getTooltip()
    {
        if (mSuperCategory == SuperCategory.Count)
        {
            return StringList.get("tooltip_storage_restrictions", mEntityType.Value.getName());
        }
        return StringList.get("tooltip_storage_restrictions", StringList.get("category_" + Util.camelCaseToLowerCase(mSuperCategory.ToString())));
    }

    /// <summary>
    /// Unlike isAllowed, this passes if either the exact type or the super category matches.
    /// </summary>
    public bool matches(ResourceType resourceType)
    {
        return resourceType == mEntityType.Value || mSuperCategory == resourceType.getSuperCategory();
    }

    public Texture2D getIcon()
    {
        if (mSuperCategory == SuperCategory.Count)
        {
            return mEntityType.Value.getIcon();
        }
        return GlobalResources.getSuperCategoryIcon(mSuperCategory);
    }

    public bool isIconColored()
    {
        return mSuperCategory == SuperCategory.Count;
    }
}
}
