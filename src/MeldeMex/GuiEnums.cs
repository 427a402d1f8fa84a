/*
 * GUI enums: bitwise flag sets for alignment, element behaviour, panel behaviour and help spacing,
 * and plain enums for background style, element size and the skin's fonts, sounds and textures.
 */
using System;

namespace MeldeMex
{
    [Flags]
    public enum AlignmentFlags
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }

    public enum BackgroundType
    {
        Simple,
        Mosaic,
        HorizontalMosaic
    }

    public enum GuiElementSize
    {
        VerySmall,
        Small,
        Medium,
        Large,
        VeryLarge
    }

    [Flags]
    public enum GuiFlags
    {
        None = 0,
        AutoHeight = 1,
        AutoWidth = 2,
        /// <summary>
        /// Values are distinct powers of two so they can be OR-ed; AutoSize is 3, both auto flags
        /// at once.
        /// </summary>
        AutoSize = AutoHeight | AutoWidth,
        Background = 4,
        CenterHorizontally = 8,
        CenterVertically = 16,
        /// <summary>
        /// Centered is 24, so testing for it alone needs both centring bits set.
        /// </summary>
        Centered = CenterHorizontally | CenterVertically,
        HtmlAndWordWrap = 32,
        MaxWidth = 64
    }

    [Flags]
    public enum GuiPanelFlags
    {
        None = 0,
        CloseButton = 1,
        Modal = 2,
        NoBackground = 4,
        SmallTexture = 8,
        Tooltip = 16
    }

    [Flags]
    public enum HelpFlags
    {
        None = 0,
        ExtraSpacing = 1
    }

    public enum SkinFont
    {
        Normal,
        Bold,
        Italic,
        Small,
        Title,
        /// <summary>
        /// Count equals the number of values before it (5 here), so it can size an array indexed by
        /// this enum; the same holds for the other Count entries.
        /// </summary>
        Count
    }

    public enum SkinSound
    {
        Click,
        Cancel,
        Toggle,
        Count
    }

    public enum SkinTexture
    {
        ArrowHorizontal,
        ArrowVertical,
        BoxLayout,
        BoxPanel,
        BoxPanelSmall,
        BoxTooltip,
        Button,
        ButtonActive,
        ButtonHover,
        Checkbox,
        CloseWindow,
        SmallButton,
        SmallButtonActive,
        SmallButtonHover,
        Count
    }
}
