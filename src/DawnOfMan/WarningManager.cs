/*
 * Holds one saved on/off flag for warnings: setEnabled and isEnabled write and read it, and
 * serialize and deserialize carry it through saves inside the small State object.
 */
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Keeps whether warnings are enabled; the beings' warning signs are drawn only while they are.
    /// </summary>
    public class WarningManager : TransientSingleton<WarningManager>, SelfSerializable
    {
        private class State
        {
            /// <summary>
            /// On by default, so new games and saves without an Enabled key keep warnings on, since
            /// deserializing leaves absent keys untouched.
            /// </summary>
            public bool Enabled = true;
        }

        private State mState = new State();

        public void setEnabled(bool enabled)
        {
            mState.Enabled = enabled;
        }

        public bool isEnabled()
        {
            return mState.Enabled;
        }

        public void tick(float timeStep)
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
