/*
 * Wraps one main element in a screen-positioned panel with an optional title, background and close
 * button. Its size is the element's size plus room for the title, rounded to whole pixels. Its
 * position starts centred and is then pinned to screen edges by the alignment flags. render draws
 * the background, title and close button, then moves the main element below the title and renders
 * it. onEvent runs the close button's click test, which removes the panel through GuiManager and
 * plays the cancel sound. Styles are built on the first render or event, because GUI.skin is only
 * usable during OnGUI.
 */
using UnityEngine;

namespace MeldeMex
{
    public class GuiPanel
    {
        private GUIStyle mGuiStyle;
        private GUIStyle mButtonStyle;
        
        /// <summary>
        /// Index into the GuiConstants tables for the title font; it also sets the title height
        /// added to the panel.
        /// </summary>
        private GuiElementSize mTitleSize = GuiElementSize.VeryLarge;
        
        /// <summary>
        /// Title line height and the gap around it. Both stay 0 for an untitled panel, so the main
        /// element then starts at the panel's top edge.
        /// </summary>
        private float mTitleHeight;
        private float mTitleMargin;

        private Texture2D mBackground;
        private Texture2D mBackgroundDetailLeft;
        private Texture2D mBackgroundDetailRight;
            
        /// <summary>
        /// Passed to the Util mosaic renderers for the Mosaic and HorizontalMosaic background
        /// types.
        /// </summary>
        private float mMosaicRatio = 0.25f;

        private AlignmentFlags mAlignment;

        private Color mTitleColor = Constants.ColorWhite;
        private Color mCloseButtonColor = Constants.ColorWhite;

        private bool mVisible = true;
        
        private VoidCallback mOnCloseCallback;

        private string mTitle;

        private Vector2 mPosition;
        private Vector2 mSize;

        private GuiPanelFlags mFlags;

        private GuiElement mMainElement;

        private BackgroundType mBackgroundType;

        public GuiPanel(GuiElement mainElement, string title, AlignmentFlags alignment, GuiPanelFlags flags)
        {
            init(mainElement, title, alignment, flags);
        }

        private void init(GuiElement mainElement, string title, AlignmentFlags alignment, GuiPanelFlags flags)
        {
            mMainElement = mainElement;
            mTitle = title;
            mFlags = flags;
            mAlignment = alignment;
            calculateSize();
        }

        /// <summary>
        /// Takes a snapshot of the main element's size, so call it again after that element is
        /// resized. It also recomputes the position, discarding any earlier setX, setY or
        /// setPosition.
        /// </summary>
        public void calculateSize()
        {
            mSize = mMainElement.getSize();
            if (mTitle != null && mTitle.Length > 0)
            {
                // The title height is taken as the font size in pixels. The title margin is twice
                // the screen-scaled margin, which is 24 pixels on a 1080-pixel screen.
                mTitleHeight = GuiConstants.getFontSize(mTitleSize);
                mTitleMargin = getTitleMargin();
                mSize.y += mTitleHeight + mTitleMargin;
            }

            mSize.x = Mathf.Round(mSize.x);
            mSize.y = Mathf.Round(mSize.y);
            
            calculatePosition();
        }

        /// <summary>
        /// The panel starts centred: a 400 by 300 panel on a 1920 by 1080 screen sits at (760,
        /// 390). Left is checked after Right and Top after Bottom, so Left and Top win when both of
        /// a pair are set. Edge-aligned panels keep half a margin from the edge.
        /// </summary>
        private void calculatePosition()
        {
            mPosition = new Vector2(Mathf.Round((Screen.width - mSize.x) * 0.5f), Mathf.Round((Screen.height - mSize.y) * 0.5f));
            float margin = GuiConstants.getMargin() * 0.5f;
            if ((mAlignment & AlignmentFlags.Right) != AlignmentFlags.None)
            {
                mPosition.x = Screen.width - mSize.x - margin;
            }
            if ((mAlignment & AlignmentFlags.Left) != AlignmentFlags.None)
            {
                mPosition.x = margin;
            }
            if ((mAlignment & AlignmentFlags.Bottom) != AlignmentFlags.None)
            {
                mPosition.y = Screen.height - mSize.y - margin; 
            }
            if ((mAlignment & AlignmentFlags.Top) != AlignmentFlags.None)
            {
                mPosition.y = margin;
            }
        }

        
        public void render()
        {
            if (mVisible)
            {
                createStyle();
                
                if (!hasAnyFlag(GuiPanelFlags.NoBackground))
                {
                    drawBackground();
                    // Only a null title skips the label; an empty title draws an empty label at
                    // the title margin.
                    if (mTitle != null)
                    {
                        GUI.Label(new Rect(mPosition + new Vector2(mTitleMargin, mTitleMargin), mSize), mTitle, mGuiStyle);
                    }
                }
                
                // The button is drawn here on repaint only; its click result is read in onEvent.
                if (hasAnyFlag(GuiPanelFlags.CloseButton))
                {
                    renderCloseButton();
                }

                // The main element is positioned from the panel every frame, so moving the panel
                // moves its content.
                Vector2 position = mPosition;
                position.y += mTitleHeight + mTitleMargin;
                mMainElement.setPosition(position);
                mMainElement.render();
            }
        }

        public void onEvent()
        {
            if (mVisible)
            {
                createStyle();
                
                if (hasAnyFlag(GuiPanelFlags.CloseButton))
                {
                    // The same button call that draws the button also reports a completed click on
                    // an input event.
                    bool closePanel = renderCloseButton();
                    if (closePanel)
                    {
                        // After the panel is removed, the main element still receives this event
                        // below.
                        GuiManager.Instance.removePanel(this);
                        SfxPlayer.Instance.play2D(GuiManager.Instance.getSkin().getSound(SkinSound.Cancel));
                    }
                }
                
                mMainElement.onEvent();
            }
        }

        private void drawBackground()
        {
            GuiSkin guiSkin = GuiManager.Instance.getSkin();
            if (guiSkin != null)
            {
                // A background set through setBackground is drawn with the configured background
                // type. Without one, a skin texture is picked by flags, tooltip before small
                // texture, and the type is forced to Mosaic.
                Texture2D texture = mBackground;
                if (texture == null)
                {
                    if (hasAnyFlag(GuiPanelFlags.Tooltip))
                    {
                        mBackgroundType = BackgroundType.Mosaic;
                        texture = guiSkin.getTexture(SkinTexture.BoxTooltip);
                    }
                    else if (hasAnyFlag(GuiPanelFlags.SmallTexture))
                    {
                        mBackgroundType = BackgroundType.Mosaic;
                        texture = guiSkin.getTexture(SkinTexture.BoxPanelSmall);
                    }
                    else
                    {
                        mBackgroundType = BackgroundType.Mosaic;
                        texture = guiSkin.getTexture(SkinTexture.BoxPanel);
                    }
                }

                switch (mBackgroundType)
                {
                    case BackgroundType.Simple:
                        GUI.DrawTexture(new Rect(mPosition, mSize), texture);
                        break;
                    case BackgroundType.Mosaic:
                        Util.renderMosaicTexture(new Rect(mPosition, mSize), texture, mMosaicRatio);
                        break;
                    case BackgroundType.HorizontalMosaic:
                        Util.renderHorizontalMosaicTexture(new Rect(mPosition, mSize), texture, mMosaicRatio);
                        break;
                }

                // Detail textures are centred on the left and right edges, half outside the panel.
                // A 20 by 40 left detail on a panel at (100, 200) with height 300 is drawn at (90,
                // 330).
                if (mBackgroundDetailLeft != null)
                {
                    Vector2 size = new Vector2(mBackgroundDetailLeft.width, mBackgroundDetailLeft.height);
                    Vector2 position = new Vector2(mPosition.x - size.x * 0.5f, mPosition.y + mSize.y * 0.5f - size.y * 0.5f);
                    GUI.DrawTexture(new Rect(position, size), mBackgroundDetailLeft);
                }
                if (mBackgroundDetailRight != null)
                {
                    Vector2 size = new Vector2(mBackgroundDetailRight.width, mBackgroundDetailRight.height);
                    Vector2 position = new Vector2(mPosition.x + mSize.x - size.x * 0.5f, mPosition.y + mSize.y * 0.5f - size.y * 0.5f);
                    GUI.DrawTexture(new Rect(position, size), mBackgroundDetailRight);
                }
            }
        }

        
        /// <summary>
        /// A hidden panel does not update its element.
        /// </summary>
        public void update(float timeStep)
        {
            if (mVisible)
            {
                mMainElement.update(timeStep);
            }
        }
        
        /// <summary>
        /// Returns true only when IMGUI reports a click for this event. The button sits in the
        /// top-right corner, inset by the title margin, and shows the text x when the skin has no
        /// close icon. GUI.contentColor is restored afterwards so later controls keep their tint.
        /// </summary>
        private bool renderCloseButton()
        {
            float iconSize = GuiConstants.getIconSize(GuiElementSize.Small);
            
            float titleMargin = getTitleMargin();
            
            Rect buttonRect = new Rect(mPosition + new Vector2(mSize.x - iconSize - titleMargin, titleMargin), new Vector2(iconSize, iconSize));
            
            Texture2D closeIcon = GuiManager.Instance.getSkin().getTexture(SkinTexture.CloseWindow);
            
            Color contentColor = GUI.contentColor;
            GUI.contentColor = mCloseButtonColor;

            bool closePanel;
            if (closeIcon != null)
            {
                closePanel = GUI.Button(buttonRect, closeIcon, mButtonStyle);
            }
            else
            {
                closePanel = GUI.Button(buttonRect, "x", mButtonStyle);
            }

            GUI.contentColor = contentColor;
            
            return closePanel;
        }

        private float getTitleMargin()
        {
            return GuiConstants.getMargin() * 2.0f;
        }

        /// <summary>
        /// setX, setY and setPosition move the panel without recomputing anything. A later setSize,
        /// setHeight, setTitleSize or calculateSize centres it again.
        /// </summary>
        public void setY(float y)
        {
            mPosition.y = y;
        }

        public void setX(float x)
        {
            mPosition.x = x;
        }

        /// <summary>
        /// Overrides the measured size and reapplies the alignment position.
        /// </summary>
        public void setSize(Vector2 size)
        {
            mSize = size;
            calculatePosition();
        }

        public void setHeight(float height)
        {
            mSize.y = height;
            calculatePosition();
        }
        
        public void setPosition(Vector2 position)
        {
            mPosition = position;
        }
        
        /// <summary>
        /// Built only once. The title colour and font size are copied in here, so a later
        /// setTitleColor or title size change does not alter the title style.
        /// </summary>
        private void createStyle()
        {
            if (mGuiStyle == null)
            {
                GuiManager guiManager = GuiManager.Instance;
                mGuiStyle = new GUIStyle(GUI.skin.label);
                mGuiStyle.fontSize = GuiConstants.getFontSize(mTitleSize);
                mGuiStyle.wordWrap = false;
                mGuiStyle.alignment = TextAnchor.UpperLeft;
                mGuiStyle.padding = new RectOffset(0, 0, 0, 0);
                mGuiStyle.margin = new RectOffset(0, 0, 0, 0);
                mGuiStyle.normal.textColor = mTitleColor;

                // Needs a loaded skin, since the skin's title font is applied here.
                FontDefinition fontDefinition = guiManager.getSkin().getFontDefinition(SkinFont.Title);
                fontDefinition.applyToStyle(mGuiStyle);

                mButtonStyle = new GUIStyle(GUI.skin.button);
                mButtonStyle.margin = new RectOffset(0, 0, 0, 0);
                mButtonStyle.padding = new RectOffset(0, 0, 0, 0);
                mButtonStyle.fontSize = GuiConstants.getFontSize(GuiElementSize.Large);

                GuiSkin guiSkin = guiManager.getSkin();
                if (guiSkin != null)
                {
                    mButtonStyle.normal.background = guiSkin.getTexture(SkinTexture.SmallButton);
                    mButtonStyle.hover.background = guiSkin.getTexture(SkinTexture.SmallButtonHover);
                    mButtonStyle.active.background = guiSkin.getTexture(SkinTexture.SmallButtonActive);
                }
            }
        }

        /// <summary>
        /// True when any bit of flag is set; passing GuiPanelFlags.None always gives false.
        /// </summary>
        public bool hasAnyFlag(GuiPanelFlags flag)
        {
            return (mFlags & flag) != GuiPanelFlags.None;
        }

        public Vector2 getPosition()
        {
            return mPosition;
        }

        public float getHeight()
        {
            return mSize.y;
        }

        public Vector2 getSize()
        {
            return mSize;
        }

        public void setVisible(bool visible)
        {
            mVisible = visible;
        }

        public bool isVisible()
        {
            return mVisible;
        }

        public void setOnCloseCallback(VoidCallback onCloseCallback)
        {
            mOnCloseCallback = onCloseCallback;
        }

        /// <summary>
        /// Called by GuiManager.removePanel; it does nothing when no callback is set.
        /// </summary>
        public void invokeOnCloseCallback()
        {
            if (mOnCloseCallback != null)
            {
                mOnCloseCallback();
            }
        }

        /// <summary>
        /// Expects a point in GUI coordinates, with the origin at the top left.
        /// </summary>
        public bool isInside(Vector2 position)
        {
            return new Rect(mPosition, mSize).Contains(position);
        }

        public void setBackground(Texture2D background)
        {
            mBackground = background;
        }

        public void setMosaicRatio(float mosaicRatio)
        {
            mMosaicRatio = mosaicRatio;
        }

        public void setTitleSize(GuiElementSize size)
        {
            mTitleSize = size;
            calculateSize();
        }

        /// <summary>
        /// Takes effect only together with a background from setBackground, because drawBackground
        /// forces Mosaic for skin textures.
        /// </summary>
        public void setBackgroundType(BackgroundType backgroudnType)
        {
            mBackgroundType = backgroudnType;
        }

        public void setBackgroundDetails(Texture2D left, Texture2D right)
        {
            mBackgroundDetailLeft = left;
            mBackgroundDetailRight = right;
        }

        /// <summary>
        /// Looks the textures up in the current skin, so the skin must already be loaded.
        /// </summary>
        public void setBackgroundDetails(SkinTexture left, SkinTexture right)
        {
            mBackgroundDetailLeft = GuiManager.Instance.getSkin().getTexture(left);
            mBackgroundDetailRight = GuiManager.Instance.getSkin().getTexture(right);
        }

        /// <summary>
        /// Only has an effect before the panel's first render or event, when the title style is
        /// built.
        /// </summary>
        public void setTitleColor(Color color)
        {
            mTitleColor = color;
        }

        public void setCloseButtonColor(Color color)
        {
            mCloseButtonColor = color;
        }

        public string getTitle()
        {
            return mTitle;
        }
    }
}
