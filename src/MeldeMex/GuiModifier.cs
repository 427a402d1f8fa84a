using UnityEngine;

namespace MeldeMex
{
    public enum ColorModifierType
    {
        Color,
        ContentColor
    }

    /// <summary>
    /// Tints one element: sets GUI.color or GUI.contentColor while the element draws, then restores
    /// it. Takes the element's size and flags, so the element must be sized first.
    /// </summary>
    public class GuiModifier : GuiElement
    {
        private GuiElement mElement;
        private Color mColor;
        private ColorModifierType mType;

        public GuiModifier(GuiElement element, Color color, ColorModifierType type)
        {
            mElement = element;
            mColor = color;
            mType = type;
            mFlags = element.getFlags();
            mRect.size = element.getSize();
        }

        public override void render()
        {
            Color color = mType == ColorModifierType.Color ? GUI.color : GUI.contentColor;
            setColor(mColor);
            mElement.setPosition(mRect.position);
            mElement.render();
            setColor(color);
        }

        public override void onEvent()
        {
            mElement.setPosition(mRect.position);
            mElement.onEvent();
        }

        private void setColor(Color color)
        {
            if (mType == ColorModifierType.Color)
            {
                GUI.color = color;
            }
            else
            {
                GUI.contentColor = color;
            }
        }
    }
}
