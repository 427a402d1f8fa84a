using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Empty space that only takes up its size in a layout.
    /// </summary>
    public class GuiSpacing : GuiElement
    {
        public GuiSpacing(float width, float height = 0.0f)
        {
            mRect.size = new Vector2(width, height);
        }

        public override void render()
        {
        }
    }
}
