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

        /// <summary>
        /// A resource on the ground is about half a unit across, so it does not hide a being
        /// behind it from a click.
        /// </summary>
        public override float getHeight()
        {
            return 0.5f;
        }

        public override float getMaxHalfSize()
        {
            return 0.25f;
        }

        public ResourceType getResourceType()
        {
            return (ResourceType)getEntityType();
        }

        public bool isLocked()
        {
            return mResourceSaveState.Locked;
        }
    }
}
