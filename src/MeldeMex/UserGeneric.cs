/*
 * Represents the local OS account as the player: the name is the OS user name, there is no avatar,
 * and readiness and updates are forwarded to a disk-backed file helper built from the registered
 * folders.
 */
using System;
using UnityEngine;

namespace MeldeMex {
    public class UserGeneric : User
    {
        private FileHelperGeneric mFileHelper;

        public UserGeneric(string[] registeredFolders)
        {
            mFileHelper = new FileHelperGeneric(registeredFolders);
        }

        public override bool isReady()
        {
            return mFileHelper.isReady();
        }

        public override void update()
        {
            mFileHelper.update();
        }

        public override string getName()
        {
            return Environment.UserName;
        }

        public override Texture2D getAvatar()
        {
            return null;
        }

        public override FileHelper getFileHelper()
        {
            return mFileHelper;
        }
    }
}
