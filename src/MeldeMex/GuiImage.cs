/*
 * Draws one texture stretched over its rectangle; the size is fixed at construction and the
 * position is not set here.
 */
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// A texture stretched over a fixed size.
    /// </summary>
    public class GuiImage : GuiElement
    {
        private Texture2D mTexture;

        public GuiImage(Texture2D texture, float width, float height, GuiFlags flags)
        {
            mTexture = texture;
            mFlags = flags;
            mRect.size = new Vector2(width, height);
        }

        public override void render()
        {
            GUI.DrawTexture(mRect, mTexture);
        }
    }
}
