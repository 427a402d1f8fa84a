/*
 * Provides screen-scaled sizing for the GUI. The tables hold sizes in pixels for a 1080-pixel-tall
 * reference screen and are indexed by GuiElementSize. The helpers multiply such values by
 * Screen.height / 1080.
 */
using UnityEngine;

namespace MeldeMex
{
	public static class GuiConstants
	{
        /// <summary>
        /// Indexed by (int)GuiElementSize. The icon and button tables have five entries and the
        /// font tables six, so a size must be below 5 for icon and button lookups and below 6 for
        /// fonts.
        /// </summary>
        public static readonly float[] IconSizes = { 24, 32, 48, 64, 96 };
        public static readonly float[] TextButtonSizes = { 24, 32, 48, 64, 96 };
        public static readonly int[] FontSizes = { 13, 17, 20, 25, 30, 40 };
        public static readonly SkinFont[] FontStyles = { SkinFont.Small, SkinFont.Bold, SkinFont.Bold, SkinFont.Bold, SkinFont.Bold, SkinFont.Bold };

        public const float ReferenceHeight = 1080.0f;
        
        public const float ReferenceHeightInv = 1.0f / ReferenceHeight;
        
        private const float Margin = 12.0f;
        
        /// <summary>
        /// Same colour as HighlightColorHex; change both together.
        /// </summary>
        public static readonly Color32 HighlightColor = new Color32(0xff, 0xdd, 0xaf, 0xff);
        public const string HighlightColorHex = "#FFDDAFFF";
        
        /// <summary>
        /// Scales by screen height only, so widths and heights keep their proportions: on a
        /// 720-pixel-tall screen, 24 becomes 24 * 720 / 1080 = 16.
        /// </summary>
        public static float getAdjustedSize(float size)
        {
            return size * (Screen.height * ReferenceHeightInv);
        }
        
        public static Vector2 getAdjustedSize(float x, float y)
        {
            return new Vector2(getAdjustedSize(x), getAdjustedSize(y));
        }
        
        public static Vector2 getAdjustedSize(Vector2 size)
        {
            return size * Screen.height * ReferenceHeightInv;
        }

        public static int getFontSize(GuiElementSize size)
        {
            // Rounded because GUIStyle font sizes are integers: 13 on a 720-pixel screen gives
            // 8.67, which rounds to 9.
            return Mathf.RoundToInt(getAdjustedSize(FontSizes[(int)size]));
        }

        public static float getIconSize(GuiElementSize size)
        {
            return getAdjustedSize(IconSizes[(int)size]);
        }

        public static float getTextButtonSize(GuiElementSize size)
        {
            return getAdjustedSize(TextButtonSizes[(int)size]);
        }

        public static SkinFont getSkinFont(GuiElementSize size)
        {
            return FontStyles[(int)size];
        }

        public static float getMargin()
        {
            return getAdjustedSize(Margin);
        }
	}
}
