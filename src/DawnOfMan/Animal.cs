/*
 * Animals are beings whose entity type is read as an AnimalType.
 */
namespace DawnOfMan
{
    public class Animal : Being
    {
        public AnimalType getAnimalType()
        {
            return (AnimalType)getEntityType();
        }
    }
}
