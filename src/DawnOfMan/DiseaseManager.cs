using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Keeps the disease parameters the scenario sets (seconds; no period means no disease).
    /// Plain stand-in for the outbreaks themselves: none happen in this build.
    /// </summary>
    public class DiseaseManager : TransientSingleton<DiseaseManager>, SelfSerializable
    {
        private class State
        {
            public float Period;
            public float Variance;
            public float IndividualDiseaseChance;
        }

        private State mState = new State();

        public void setDiseaseParameters(float period, float variance, float individualDiseaseChance)
        {
            mState.Period = period;
            mState.Variance = variance;
            mState.IndividualDiseaseChance = individualDiseaseChance;
        }

        public void initState()
        {
        }

        public void init()
        {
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
