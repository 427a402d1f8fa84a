/*
 * Supplies the user handling shared by generic GameApi subclasses: a UserGeneric built from the
 * registered folders, whose readiness is this API's readiness. update forwards to the user only
 * once ready, and getUser, like checkReady, throws while not ready.
 */
using System;
using UnityEngine;

namespace MeldeMex
{
    public abstract class GameApiGenericBase : GameApi
    {
        protected User mUser;

        public GameApiGenericBase(Params parameters)
        {
            mUser = new UserGeneric(parameters.RegisteredFolders);
        }

        public override void destroy()
        {
        }

        public override void update(float timeStep)
        {
            if (!isReady()) {
                return;
            }

            mUser.update();
        }

        public override bool isReady()
        {
            return mUser != null && mUser.isReady();
        }

        protected void checkReady()
        {
            if (!isReady()) {
                throw new Exception("GameApi is not ready yet");
            }
        }

        public override User getUser()
        {
            checkReady();

            return mUser;
        }
    }
}
