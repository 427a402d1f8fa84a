/*
 * Provides the single process-wide platform layer: the protected constructor stores the first
 * instance in a static field and throws on any second construction, and Instance throws until one
 * exists. Subclasses supply readiness, the current User, achievements and rich presence, while
 * optional features such as community content and workshop default to off, empty or doing nothing.
 * File access goes through the current user's FileHelper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    public abstract class GameApi
    {
        public class Params
        {
            /// <summary>
            /// Passed by GameApiGenericBase to the user it creates, whose file helper only accepts
            /// writes to these folders.
            /// </summary>
            public readonly string[] RegisteredFolders;

            protected Params(string[] registeredFolders)
            {
                RegisteredFolders = registeredFolders;
            }
        }

        protected static GameApi mInstance = null;

        private string mRichPresenceId;

        public abstract string getName();

        public abstract void destroy();

        public abstract void update(float timeStep);

        public abstract bool isReady();

        public abstract User getUser();

        public static GameApi Instance
        {
            get
            {
                if (mInstance == null) {
                    throw new Exception("GameApi must be instantiated before use");
                }
                return mInstance;
            }
        }

        protected GameApi()
        {
            if (mInstance != null) {
                throw new Exception("GameApi has already been instantiated");
            }
            mInstance = this;
        }

        public abstract void unlockAchievement(string id);

        public abstract bool isAchievementUnlocked(string id);

        public void setRichPresence(string id)
        {
            // Only a change of id reaches the subclass, so setting the same presence repeatedly
            // costs just a string comparison.
            if (id != mRichPresenceId) {
                mRichPresenceId = id;
                setRichPresenceInternal(id);
            }
        }

        protected abstract void setRichPresenceInternal(string id);

        public FileHelper getFileHelper()
        {
            // Null when getUser returns null; in subclasses whose getUser throws while not ready,
            // this throws as well.
            var fileHelper = default(FileHelper);
            var user = getUser();
            if (user != null) {
                fileHelper = user.getFileHelper();
            }
            return fileHelper;
        }

        public virtual bool isCommunityContentEnabled()
        {
            return false;
        }

        public virtual bool isWorkshopEnabled()
        {
            return false;
        }

        public virtual List<string> getWorkshopItems()
        {
            // The default is null rather than an empty list, so callers need a null check where
            // workshop support is absent.
            return null;
        }

        public virtual void openWorkshop(string tag)
        {
        }

        public virtual void setWorkshopItemsChangedCallback(VoidCallback callback)
        {
        }

        public virtual void resetAchievements()
        {
        }
    }
}
