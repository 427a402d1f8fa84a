/*
 * Keeps one integer counter per GameStat value, indexed by the enum's number, and saves and loads
 * the whole array with the game.
 */
using System;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Counters of the game's statistics, by GameStat.
    /// </summary>
    public class GameStatsManager : TransientSingleton<GameStatsManager>, SelfSerializable
    {
        private class State
        {
            /// <summary>
            /// Sized from the enum so every member has a slot; with HumanBirths alone the length is
            /// 1.
            /// </summary>
            public int[] Stats = new int[Enum.GetValues(typeof(GameStat)).Length];
        }

        private State mState = new State();

        public void incrementStat(GameStat stat, int amount)
        {
            mState.Stats[(int)stat] += amount;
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
