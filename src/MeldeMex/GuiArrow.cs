/*
 * Draws a skin arrow texture that joins GUI elements. It runs either horizontally between two
 * elements or vertically from another arrow down to an element. Positions are read from the
 * elements on every render, so the arrow follows them when they move.
 */
using UnityEngine;

namespace MeldeMex
{
    public class GuiArrow
    {
        /// <summary>
        /// Set only by the second constructor, which selects the vertical form; in that form mStart
        /// stays null.
        /// </summary>
        private GuiArrow mStartArrow;
        
        private GuiElement mStart;
        private GuiElement mEnd;
        
        public GuiArrow(GuiElement start, GuiElement end)
        {
            mStart = start;
            mEnd = end;
        }

        public GuiArrow(GuiArrow start, GuiElement end)
        {
            mStartArrow = start;
            mEnd = end;
        }

        public void render()
        {
            if (mStartArrow != null)
            {
                GuiSkin guiSkin = GuiManager.Instance.getSkin();
                
                Texture2D texture = guiSkin.getTexture(SkinTexture.ArrowVertical);
                
                // Centred horizontally on the end element: an end element at x 100 with width 40
                // and an 8-pixel-wide texture gives 100 + 20 - 4 = 116.
                float x = mEnd.getPosition().x + mEnd.getSize().x * 0.5f - texture.width * 0.5f;
                // The vertical arrow starts at the vertical middle of the starting arrow's start
                // element and reaches down to the top edge of the end element.
                float y = mStartArrow.mStart.getPosition().y + mStartArrow.mStart.getSize().y * 0.5f; 
                
                GUI.DrawTexture(new Rect(x, y, texture.width, mEnd.getPosition().y - y), texture);
            }
            else
            {
                float width = mStart.getSize().x;
                
                // The horizontal arrow spans from the start element's right edge to the end
                // element's left edge, so its width is x2 - x1.
                float x1 = mStart.getPosition().x + width;
                float x2 = mEnd.getPosition().x;
                
                GuiSkin guiSkin = GuiManager.Instance.getSkin();
                
                Texture2D texture = guiSkin.getTexture(SkinTexture.ArrowHorizontal);
                
                float height = texture.height;
                
                // Centred on the vertical middle of the start element.
                float y = mStart.getPosition().y + mStart.getSize().y * 0.5f - height * 0.5f; 
                
                GUI.DrawTexture(new Rect(x1, y, x2 - x1, height), texture);
            }
        }
    }
}
