/*
 * Holds only the hints-enabled switch, which is saved and loaded with the game; init and tick do
 * nothing.
 */
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Keeps whether hints are enabled. Plain stand-in: this build has no hints to show.
    /// </summary>
    public class HintManager : TransientSingleton<HintManager>, SelfSerializable
    {
        private class State
        {
            /// <summary>
            /// Hints start enabled; setEnabled changes this, and a load restores the saved value.
            /// </summary>
            public bool Enabled = true;
        }

        private State mState = new State();

        public void setEnabled(bool enabled)
        {
            mState.Enabled = enabled;
        }

        public void init()
        {
        }

        public void tick()
        {
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}
