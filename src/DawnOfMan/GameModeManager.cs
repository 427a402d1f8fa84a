using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// How a game mode saves: Normal saves freely, Hardcore keeps one save of its own.
    /// </summary>
    public class GameMode
    {
        private SaveType mSaveType;
        private bool mSingleSave;

        public GameMode(SaveType saveType, bool singleSave)
        {
            mSaveType = saveType;
            mSingleSave = singleSave;
        }

        public SaveType getSaveType()
        {
            return mSaveType;
        }

        public bool isSingleSave()
        {
            return mSingleSave;
        }
    }

    public class GameModeManager : TransientSingleton<GameModeManager>, SelfSerializable
    {
        private class State
        {
            public GameModeType GameModeType;
            /// <summary>
            /// The one save of a single-save mode, null until named.
            /// </summary>
            public string SaveName;
        }

        private static readonly GameMode[] GameModes = new GameMode[] { new GameMode(SaveType.Save, false), new GameMode(SaveType.Hardcore, true) };

        private State mState = new State();

        public void initState(GameModeType gameModeType)
        {
            mState.GameModeType = gameModeType;
        }

        public void init()
        {
        }

        public GameModeType getGameModeType()
        {
            return mState.GameModeType;
        }

        public GameMode getCurrentGameMode()
        {
            return GameModes[(int)mState.GameModeType];
        }

        /// <summary>
        /// The save a single-save mode always writes: the next free name of its save type, taken once.
        /// </summary>
        public string getSingleSaveName()
        {
            if (mState.SaveName == null)
            {
                mState.SaveName = Singleton<SavegameManager>.Instance.getSaveName(getCurrentGameMode().getSaveType());
            }
            return mState.SaveName;
        }

        /// <summary>
        /// A loaded single-save game goes on writing to the save it was loaded from.
        /// </summary>
        public void checkSaveName(string savegameName)
        {
            if (getCurrentGameMode().isSingleSave())
            {
                mState.SaveName = savegameName;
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
