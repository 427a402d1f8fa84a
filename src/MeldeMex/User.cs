/*
 * Abstracts the signed-in player: readiness, per-frame update, name, avatar and file storage.
 */
using UnityEngine;

namespace MeldeMex
{
    public abstract class User
    {
        public abstract bool isReady();

        public abstract void update();

        public abstract string getName();

        public abstract Texture2D getAvatar();

        public abstract FileHelper getFileHelper();
    }
}
