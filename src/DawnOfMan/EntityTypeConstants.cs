using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Entity types the game's rules name directly.
    /// </summary>
    public class EntityTypeConstants : TransientSingleton<EntityTypeConstants>
    {
        private EntityTypeRef<StructureType> mStablesType = new EntityTypeRef<StructureType>("stables");

        public EntityType getStablesType()
        {
            return mStablesType.Value;
        }
    }
}
