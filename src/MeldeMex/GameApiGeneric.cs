/*
 * Provides the platform-free GameApi: unlocked achievement ids are kept in memory and persisted to
 * achievements.sav in an Achievements folder under Util.getFilesFolder(), apart from the
 * FileHelper folders. The file is read once at construction if present, and after each change the
 * whole list is serialized again and overwrites it. Rich presence is accepted and ignored, and
 * community content is enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MeldeMex
{
    public class GameApiGeneric : GameApiGenericBase
    {
        public class ParamsGeneric : GameApi.Params
        {
            public ParamsGeneric(string[] registeredFolders) : base(registeredFolders)
            {
            }
        }

        private class State
        {
            public List<string> Achievements = new List<string>();
        }

        private string mAchievementFolderPath;
        private string mAchievementFilePath;

        private State mState = new State();

        public GameApiGeneric(ParamsGeneric parameters) : base(parameters)
        {
            mAchievementFolderPath = Util.getFilesFolder() + "/Achievements";
            mAchievementFilePath = mAchievementFolderPath + "/achievements.sav";

            // The base constructor has already created the user and its file helper; this folder
            // is created directly with System.IO, since achievement storage does not go through
            // that helper.
            Directory.CreateDirectory(mAchievementFolderPath);

            if (File.Exists(mAchievementFilePath)) {
                Deserializer.deserializePath(mAchievementFilePath, mState, default(DeserializerState));
            }
        }

        public override string getName()
        {
            return "Generic";
        }

        public override void unlockAchievement(string id)
        {
            checkReady();

            // An id that is already unlocked does nothing: no duplicate entry, no toast and no
            // write. A new id shows a five-second toast built from the achievement_completed
            // string filled with the achievement_<id> string, and then saves.
            if (!isAchievementUnlocked(id)) {
                mState.Achievements.Add(id);
                Singleton<GuiManager>.Instance.showToast(StringList.get("achievement_completed", StringList.get("achievement_" + id)), 5f, 0f);

                save();
            }
        }

        public override bool isAchievementUnlocked(string id)
        {
            checkReady();

            return mState.Achievements.Contains(id);
        }

        protected override void setRichPresenceInternal(string id)
        {
            checkReady();
        }

        public override bool isCommunityContentEnabled()
        {
            return true;
        }

        public override void resetAchievements()
        {
            mState.Achievements.Clear();
            save();
        }

        private void save()
        {
            checkReady();

            var serializer = new Serializer();
            serializer.serialize(mState, default(SerializerState));
            serializer.close();

            // Writes straight to the final file, replacing its contents with the serialized state.
            File.WriteAllBytes(mAchievementFilePath, serializer.getData());
        }
    }
}
