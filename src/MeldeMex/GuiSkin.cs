using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// The textures, fonts and sounds the GUI elements draw with, looked up by enum.
    /// </summary>
    public class GuiSkin
    {
        private readonly Texture2D[] mTextures = new Texture2D[(int)SkinTexture.Count];
        private readonly FontDefinition[] mFontDefinitions = new FontDefinition[(int)SkinFont.Count];
        private readonly SfxDefinition2D[] mSounds = new SfxDefinition2D[(int)SkinSound.Count];

        public GuiSkin(string skinFolderPath)
        {
            // Each texture is the file named after its enum value in the skin folder.
            for (int n = 0; n < mTextures.Length; n++)
            {
                mTextures[n] = Resources.Load<Texture2D>(skinFolderPath + "/" + (SkinTexture)n);
            }

            // Every font starts as the default font, so styles can apply one before setSkinFont.
            for (int n = 0; n < mFontDefinitions.Length; n++)
            {
                mFontDefinitions[n] = new FontDefinition(null, FontStyle.Normal);
            }
        }

        public Texture2D getTexture(SkinTexture texture)
        {
            return mTextures[(int)texture];
        }

        public FontDefinition getFontDefinition(SkinFont font)
        {
            return mFontDefinitions[(int)font];
        }

        public void setSkinFont(SkinFont font, FontDefinition fontDefinition)
        {
            mFontDefinitions[(int)font] = fontDefinition;
        }

        /// <summary>
        /// Null until setSkinSound is called for it.
        /// </summary>
        public SfxDefinition2D getSound(SkinSound sound)
        {
            return mSounds[(int)sound];
        }

        public void setSkinSound(SkinSound sound, SfxDefinition2D sfxDefinition)
        {
            mSounds[(int)sound] = sfxDefinition;
        }
    }
}
