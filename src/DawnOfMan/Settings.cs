using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// The player's options, kept in the user's files; a missing file gives the defaults.
    /// Loading is asynchronous: isReady tells when it has finished.
    /// </summary>
    public class Settings : Singleton<Settings> {

        private const string Folder = "Settings";
        private const string FileName = "settings.sav";

        private class State {
            public int Version = Definitions.SettingsVersion;
            public string Language = "en";
            public CameraRotationMode CameraRotationMode = CameraRotationMode.Regular;
        }

        private State mState = new State();
        private bool mIsReady;

        public void load() {
            mIsReady = false;
            GameApi.Instance.getFileHelper().load(Folder, FileName, onLoaded);
        }

        private void onLoaded(FileOpResult result, byte[] data) {
            mState = new State();
            if (result == FileOpResult.Success) {
                Deserializer.deserializeData(data, FileName, mState);
            }
            mIsReady = true;
        }

        public bool isReady() {
            return mIsReady;
        }

        /// <summary>
        /// Plain stand-in: the stand-in screen has one fixed resolution and quality, so there is
        /// nothing to apply.
        /// </summary>
        public void applyVideoSettings() {
        }

        public void loadLanguage() {
            StringList.loadLanguage(mState.Language, null);
        }

        public CameraRotationMode getCameraRotationMode() {
            return mState.CameraRotationMode;
        }
    }
}
