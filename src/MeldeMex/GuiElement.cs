/*
 * Base for GUI widgets, holding the element's rectangle and flags. Position and size are set from
 * outside, for example by GuiPanel just before each render. Subclasses must implement render,
 * while onEvent and update do nothing unless overridden.
 */
using UnityEngine;

namespace MeldeMex
{
    public abstract class GuiElement
    {
        /// <summary>
        /// Not assigned here; subclasses set it.
        /// </summary>
        protected GuiFlags mFlags;
        protected Rect mRect = new Rect();

        public abstract void render();

        protected GuiElement()
        {
            
        }

        public virtual void onEvent()
        {
            
        }

        /// <summary>
        /// Updates this Gui element. This is useful for animations and so on.
        /// </summary>
        public virtual void update(float timeStep)
        {
        }

        /// <summary>
        /// True when any bit of flag is set; passing GuiFlags.None always gives false.
        /// </summary>
        public bool hasAnyFlag(GuiFlags flag)
        {
            return (mFlags & flag) != GuiFlags.None;
        }
    
        public Vector2 getSize()
        {
            return mRect.size;
        }

        public float getWidth()
        {
            return mRect.width;
        }

        public float getHeight()
        {
            return mRect.height;
        }

        public Vector2 getPosition()
        {
            return mRect.position;
        }

        /// <summary>
        /// Moves the element without changing its size.
        /// </summary>
        public void setPosition(Vector2 position)
        {
            mRect.position = position;
        }

        public void setWidth(float width)
        {
            mRect.width = width;
        }
    
        public void setHeight(float height)
        {
            mRect.height = height;
        }
    
        public void setSize(Vector2 size)
        {
            mRect.size = size;
        }

        public void setSize(float width, float height)
        {
            mRect.width = width;
            mRect.height = height;
        }

        public GuiFlags getFlags()
        {
            return mFlags;
        }

        /// <summary>
        /// Unity's Rect.Contains uses only the x and y of the point and ignores z, so the point
        /// must be in the same GUI coordinates as the rectangle.
        /// </summary>
        public bool contains(Vector3 position)
        {
            return mRect.Contains(position);
        }
    }
}
