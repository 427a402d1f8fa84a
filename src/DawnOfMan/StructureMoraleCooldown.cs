/*
 * A countdown tied to one structure type that starts at that type's morale restore cooldown.
 * update subtracts each time step and reports true once the value reaches zero or below; for
 * example, 10 after two steps of 6 gives -2 and true. The state is saved and loaded in condensed
 * form.
 */
using MeldeMex;

namespace DawnOfMan
{
	public class StructureMoraleCooldown : SelfSerializable
	{
		private State mState = new State ();

		/// <summary>
		/// Leaves the state empty for deserialize to fill in.
		/// </summary>
		public StructureMoraleCooldown ()
		{
		}

		public StructureMoraleCooldown (StructureType structureType)
		{
			mState.StructureType = new EntityTypeRef <StructureType> (structureType);
			mState.Cooldown = structureType.getMoraleRestoreCooldown ();
		}

		public bool update (float timeStep)
		{
			mState.Cooldown -= timeStep;
			return mState.Cooldown <= 0;
		}

		public StructureType getStructureType ()
		{
			return mState.StructureType.Value;
		}

		public float getCooldown ()
		{
			return mState.Cooldown;
		}

		public void serialize (Serializer serializer, SerializerState serializerState)
		{
			serializer.serializeCondensed (mState, serializerState);
		}
		
		public void deserialize (Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserializeCondensed (mState, deserializerState);
		}

		private class State
		{
			public EntityTypeRef <StructureType> StructureType;
			public float Cooldown;
		}
	}
}
