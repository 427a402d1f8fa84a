/*
 * Gives a buildable its entity type, cast to StructureType.
 */
namespace DawnOfMan
{
    public class Structure : Buildable
    {
        public StructureType getStructureType()
        {
            return (StructureType)getEntityType();
        }
    }
}
