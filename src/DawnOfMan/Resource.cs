namespace DawnOfMan
{
    public class Resource : PhysicalEntity
    {
        public class ResourceSaveState
        {
            /// <summary>
            /// Locked resources are kept back from use (trade, building).
            /// </summary>
            public bool Locked;
        }

        private ResourceSaveState mResourceSaveState = new ResourceSaveState();

        public Resource()
        {
            mPhysicalEntitySaveState.DerivedState = mResourceSaveState;
        }

        public ResourceType getResourceType()
        {
            return (ResourceType)getEntityType();
        }

        public bool isLocked()
        {
            return mResourceSaveState.Locked;
        }

        public void setLocked(bool locked)
        {
            mResourceSaveState.Locked = locked;
        }
    }
}
