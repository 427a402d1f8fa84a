/*
 * Stacks every element at one position. Its size is the largest element width and height plus the
 * outer margin on each side, and arrange gives every element the same inner rectangle, so later
 * elements draw over earlier ones.
 */
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Draws its elements over each other at the same position, in the order they were added.
    /// </summary>
    public class GuiFrameLayout : GuiLayout
    {
        public GuiFrameLayout(GuiFlags flags) : base(flags)
        {
            calculateSize();
        }

        protected override void calculateSize()
        {
            float margins = mOuterMargin * 2.0f;
            // Starting from the margins alone makes an empty layout 2*margin square. With margin 4
            // and elements of 30x10 and 20x40, the result is 38x48.
            mRect.size = new Vector2(margins, margins);
            for (int n = 0; n < mElements.Count; n++)
            {
                mRect.width = Mathf.Max(mRect.width, mElements[n].getWidth() + margins);
                mRect.height = Mathf.Max(mRect.height, mElements[n].getHeight() + margins);
            }
        }

        protected override void arrange()
        {
            Vector2 position = mRect.position + new Vector2(mOuterMargin, mOuterMargin);
            Vector2 size = mRect.size - new Vector2(mOuterMargin, mOuterMargin) * 2.0f;
            for (int n = 0; n < mElements.Count; n++)
            {
                place(mElements[n], position, size);
            }
        }
    }
}
