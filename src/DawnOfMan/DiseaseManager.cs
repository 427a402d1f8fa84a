/*
 * Runs periodic disease outbreaks. tick adds time to OutbreakTime, and once that reaches Period it
 * rolls a fresh random offset and gives every living resident a chance to fall ill. The parameters
 * and the running timer live together in State and are saved and loaded together, so a loaded game
 * carries on mid-countdown.
 */
using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Outbreaks by the disease parameters the scenario sets (seconds; no period means no disease):
    /// each alive resident falls ill with the individual chance, LowStatsDiseaseChance times that
    /// with a pressing need.
    /// </summary>
    public class DiseaseManager : TransientSingleton<DiseaseManager>, SelfSerializable
    {
        private class State
        {
            public float Period;
            public float Variance;
            public float IndividualDiseaseChance;
            public float OutbreakTime;
        }

        private State mState = new State();

        /// <summary>
        /// Only the parameters change; the running OutbreakTime is kept as it is.
        /// </summary>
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
            // A period of zero or less turns outbreaks off and also freezes the timer.
            if (mState.Period <= 0f)
            {
                return;
            }
            mState.OutbreakTime += timeStep;
            if (mState.OutbreakTime < mState.Period)
            {
                return;
            }
            // Restarting at a random offset spreads the outbreaks out. With Period 100 and
            // Variance 20, a restart at -15 puts the next outbreak 115 seconds later.
            mState.OutbreakTime = RandomGenerator.Instance.range(-mState.Variance, mState.Variance);
            List<Entity> entities = EntityManager.CurrentInstance.getEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                Resident resident = entities[i] as Resident;
                // anyMinStats picks the scaled chance. Each resident rolls on its own, so several
                // may fall ill in one outbreak.
                if (resident != null && resident.isAlive() && RandomGenerator.Instance.randomBool(resident.anyMinStats() ? mState.IndividualDiseaseChance * GameplayConstants.LowStatsDiseaseChance : mState.IndividualDiseaseChance))
                {
                    resident.fallIll();
                }
            }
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
