using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Container of elements. The size is recalculated whenever an element or a margin changes, so
    /// elements must be sized before they are added; their positions are set on each render and
    /// event from the layout's own position.
    /// </summary>
    public abstract class GuiLayout : GuiElement
    {
        private const float MosaicRatio = 0.25f;

        protected readonly List<GuiElement> mElements = new List<GuiElement>();

        /// <summary>
        /// The inner margin goes between elements, the outer margin around all of them.
        /// </summary>
        protected float mInnerMargin = GuiConstants.getMargin();
        protected float mOuterMargin = GuiConstants.getMargin();

        private Texture2D mBackground;
        private BackgroundType mBackgroundType;

        protected GuiLayout(GuiFlags flags)
        {
            mFlags = flags;
            if (hasAnyFlag(GuiFlags.Background))
            {
                setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            }
        }

        protected abstract void calculateSize();

        /// <summary>
        /// Sets the position of every element from the layout's position.
        /// </summary>
        protected abstract void arrange();

        public override void render()
        {
            arrange();
            if (mBackground != null)
            {
                switch (mBackgroundType)
                {
                    case BackgroundType.Simple:
                        GUI.DrawTexture(mRect, mBackground);
                        break;
                    case BackgroundType.Mosaic:
                        Util.renderMosaicTexture(mRect, mBackground, MosaicRatio);
                        break;
                    case BackgroundType.HorizontalMosaic:
                        Util.renderHorizontalMosaicTexture(mRect, mBackground, MosaicRatio);
                        break;
                }
            }

            for (int n = 0; n < mElements.Count; n++)
            {
                mElements[n].render();
            }
        }

        public override void onEvent()
        {
            arrange();
            for (int n = 0; n < mElements.Count; n++)
            {
                mElements[n].onEvent();
            }
        }

        /// <summary>
        /// Places an element in a cell at the given position, centred on the axes its flags ask
        /// for and at the cell's top left otherwise.
        /// </summary>
        protected static void place(GuiElement element, Vector2 position, Vector2 cellSize)
        {
            Vector2 offset = (cellSize - element.getSize()) * 0.5f;
            if (!element.hasAnyFlag(GuiFlags.CenterHorizontally))
            {
                offset.x = 0.0f;
            }
            if (!element.hasAnyFlag(GuiFlags.CenterVertically))
            {
                offset.y = 0.0f;
            }
            element.setPosition(position + offset);
        }

        public void add(GuiElement element)
        {
            mElements.Add(element);
            calculateSize();
        }

        public void clear()
        {
            mElements.Clear();
            calculateSize();
        }

        public int getElementCount()
        {
            return mElements.Count;
        }

        public void setBackground(SkinTexture texture, BackgroundType backgroundType)
        {
            mBackground = GuiManager.Instance.getSkin().getTexture(texture);
            mBackgroundType = backgroundType;
        }

        public void setInnerMargin(float margin)
        {
            mInnerMargin = margin;
            calculateSize();
        }

        public void setOuterMargin(float margin)
        {
            mOuterMargin = margin;
            calculateSize();
        }

        public void setMargin(float margin)
        {
            mInnerMargin = margin;
            setOuterMargin(margin);
        }
    }
}
