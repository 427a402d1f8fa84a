using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// The in-game interface: a top bar with the info panels, save and quit, the message log, the
    /// info panels and the trade panel, and the game's keys (speed, panels, quick save, quit).
    /// </summary>
    public class GameGuiManager : TransientSingleton<GameGuiManager>, SelfSerializable
    {
        private class State
        {
            public LockFlags LockFlags;
            public bool HideQuickPanels;
        }

        /// <summary>
        /// F5 belongs to GameAction.OpenPanelMilestones.
        /// </summary>
        public const KeyCode QuickSaveKey = KeyCode.F9;

        private const int MessageCount = 5;
        /// <summary>
        /// How far back a clicked message's position puts the interactive camera: from its default
        /// height, looking down 25 degrees, the position is then in the middle of the screen.
        /// </summary>
        private const float MessageFocusDistance = 40f;

        private State mState = new State();

        private GuiInfoPanel[] mInfoPanels;
        // Set by a key or a top bar button, handled in update: a panel created while GuiManager
        // runs an event through its panels would shift the list and get the same click again.
        private GuiInfoPanel mToggleRequest;
        private GuiTradePanel mTradePanel;
        private GuiPanel mTopBar;
        private GuiPanel mMessagePanel;
        private List<GuiLabel> mMessageLabels = new List<GuiLabel>();
        private List<Message> mShownMessages = new List<Message>();
        private Message mLastMessage;
        private int mLastMessageCount;

        private bool mUiVisible = true;
        private bool mQuitRequested;
        private bool mRefreshRequested;

        public void init()
        {
            mInfoPanels = new GuiInfoPanel[] { new GuiResourcesPanel(), new GuiLimitsPanel(), new GuiDomesticAnimalsPanel(),
                                               new GuiKnowledgeProgressPanel(), new GuiMilestonesPanel(), new GuiDefensePanel() };

            GuiGridLayout layout = new GuiGridLayout(-1);
            foreach (GuiInfoPanel infoPanel in mInfoPanels)
            {
                layout.add(createButton(infoPanel.getIcon(), infoPanel.getTitle() + " [" + GameUtil.getKey(infoPanel.getGameAction()) + "]", infoPanel.requestToggle));
            }
            layout.add(createButton(GlobalResources.getIcon(Icon.Save), StringList.get("save_game"), save));
            layout.add(createButton(GlobalResources.getIcon(Icon.Quit), StringList.get("quit_game"), requestQuitGame));
            mTopBar = GuiManager.Instance.createPanel(layout, AlignmentFlags.Top | AlignmentFlags.Right, GuiPanelFlags.SmallTexture);
            updateVisibility();
        }

        private GuiElement createButton(Texture2D icon, string tooltip, VoidCallback callback)
        {
            return new GuiModifier(new GuiButton(icon, tooltip, GuiElementSize.Medium, callback),
                                   GuiSettings.Instance.ButtonIconColor,
                                   ColorModifierType.ContentColor);
        }

        /// <summary>
        /// A named save under the next free save name, or the one save of a single-save game mode.
        /// </summary>
        private void save()
        {
            SavegameManager savegameManager = Singleton<SavegameManager>.Instance;
            if (GameModeManager.CurrentInstance.getCurrentGameMode().isSingleSave())
            {
                savegameManager.requestQuickSave();
            }
            else
            {
                savegameManager.requestSave(SaveType.Save, savegameManager.getSaveName(SaveType.Save));
            }
        }

        public void update(float timeStep)
        {
            CameraMode cameraMode = GameCamera.CurrentInstance.getMode();
            if (cameraMode.areSpeedControlsAvailable() && !isUiLocked(LockFlags.Speed))
            {
                TimeManager.CurrentInstance.update();
            }

            foreach (GuiInfoPanel infoPanel in mInfoPanels)
            {
                if (Input.GetKeyDown(GameUtil.getKey(infoPanel.getGameAction())))
                {
                    mToggleRequest = infoPanel;
                }
            }
            if (mToggleRequest != null && mUiVisible && !isUiLocked(LockFlags.Panels))
            {
                // One info panel at a time: the others close.
                bool open = !mToggleRequest.isOpen();
                foreach (GuiInfoPanel infoPanel in mInfoPanels)
                {
                    infoPanel.close();
                }
                if (open)
                {
                    mToggleRequest.open();
                }
            }
            mToggleRequest = null;

            if (mTradePanel != null && mTradePanel.isTraderGone())
            {
                mTradePanel.destroy();
            }

            if (Input.GetKeyDown(QuickSaveKey))
            {
                Singleton<SavegameManager>.Instance.requestQuickSave();
            }

            // Other camera modes (focus, milestone) take Escape themselves.
            if (Input.GetKeyDown(KeyCode.Escape) && cameraMode.isInteractive())
            {
                requestQuitGame();
            }

            if (Input.GetMouseButtonDown(0) && cameraMode.isInteractive())
            {
                Vector2 mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                for (int i = 0; i < mMessageLabels.Count; i++)
                {
                    if (mMessageLabels[i].contains(mousePosition))
                    {
                        focus(mShownMessages[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The camera follows the message's target, else goes to its position.
        /// </summary>
        private void focus(Message message)
        {
            GameCamera camera = GameCamera.CurrentInstance;
            if (message.Target != null)
            {
                camera.setMode(new CameraModeFocusEntity(camera, message.Target));
            }
            else if (message.Position != null)
            {
                camera.focus(message.Position.Value, MessageFocusDistance, camera.getRotation().eulerAngles.y);
            }
        }

        public void fixedUpdate(float timeStep)
        {
            updateMessageLog();
        }

        /// <summary>
        /// Rebuilds the message log panel when a message came in or the last one was condensed.
        /// </summary>
        private void updateMessageLog()
        {
            List<Message> messages = MessageLog.CurrentInstance.getMessages();
            Message lastMessage = messages.Count > 0 ? messages[messages.Count - 1] : null;
            int lastMessageCount = lastMessage != null ? lastMessage.Count : 0;
            if (lastMessage == mLastMessage && lastMessageCount == mLastMessageCount)
            {
                return;
            }
            mLastMessage = lastMessage;
            mLastMessageCount = lastMessageCount;

            GuiGridLayout layout = new GuiGridLayout(1);
            mMessageLabels.Clear();
            mShownMessages.Clear();
            for (int i = Mathf.Max(messages.Count - MessageCount, 0); i < messages.Count; i++)
            {
                Message message = messages[i];
                GuiLabel label = new GuiLabel(message.Icon, message.Count > 1 ? (message.Log ?? message.Text) + " (" + message.Count + ")" : message.Text, GuiElementSize.Small);
                label.setTextColor(GuiSettings.Instance.TextColor);
                layout.add(label);
                mMessageLabels.Add(label);
                mShownMessages.Add(message);
            }
            removePanel(mMessagePanel);
            mMessagePanel = GuiManager.Instance.createPanel(layout, AlignmentFlags.Bottom | AlignmentFlags.Left, GuiPanelFlags.SmallTexture);
            updateVisibility();
        }

        public void tick()
        {
            if (mRefreshRequested)
            {
                mRefreshRequested = false;
                foreach (GuiInfoPanel infoPanel in mInfoPanels)
                {
                    infoPanel.refresh();
                }
            }
        }

        public void onPostRender()
        {
        }

        public GuiLayout tooltipStringToLayout(string tooltip)
        {
            GuiGridLayout layout = new GuiGridLayout(1);
            layout.setOuterMargin(GuiConstants.getMargin() * 0.75f);
            // Tooltips may name keys as {GameAction}.
            GuiLabel label = new GuiLabel(StringReplacer.replace(tooltip, ReplacementFlags.Html), GuiElementSize.Small, GuiFlags.AutoSize);
            label.setTextColor(GuiSettings.Instance.TextColor);
            layout.add(label);
            return layout;
        }

        public void requestQuitGame()
        {
            mQuitRequested = true;
        }

        public bool isQuitGameRequested()
        {
            return mQuitRequested;
        }

        /// <summary>
        /// The open info panel is rebuilt at the next tick.
        /// </summary>
        public void requestRefresh(PhysicalEntity entity)
        {
            mRefreshRequested = true;
        }

        /// <summary>
        /// The panel opens (the others close) or closes at the next update.
        /// </summary>
        public void requestToggle(GuiInfoPanel panel)
        {
            mToggleRequest = panel;
        }

        public void requestShowTradePanel(Trader trader)
        {
            if (mTradePanel != null)
            {
                mTradePanel.destroy();
            }
            mTradePanel = new GuiTradePanel(trader, onTradePanelClosed);
            updateVisibility();
        }

        private void onTradePanelClosed()
        {
            mTradePanel = null;
        }

        public void setUiVisible(bool visible)
        {
            mUiVisible = visible;
            updateVisibility();
        }

        /// <summary>
        /// Only the quick panels (the top bar) can be hidden here: this build has no build menu for
        /// the entity types and categories to leave out.
        /// </summary>
        public void hideUI(EntityTypeRef<EntityType>[] entityTypes, BuildableCategory[] categories, bool hideDisabledUi, bool hideQuickPanels)
        {
            mState.HideQuickPanels = hideQuickPanels;
            updateVisibility();
        }

        /// <summary>
        /// Speed locks the speed keys and Panels the info panels.
        /// </summary>
        public void setUiLockFlags(LockFlags lockFlags)
        {
            mState.LockFlags = lockFlags;
        }

        public bool isUiLocked(LockFlags lockFlags)
        {
            return (mState.LockFlags & lockFlags) != LockFlags.None;
        }

        private void updateVisibility()
        {
            if (mTopBar != null)
            {
                mTopBar.setVisible(mUiVisible && !mState.HideQuickPanels);
            }
            if (mMessagePanel != null)
            {
                mMessagePanel.setVisible(mUiVisible);
            }
            if (mTradePanel != null)
            {
                mTradePanel.setVisible(mUiVisible);
            }
            if (mInfoPanels != null)
            {
                foreach (GuiInfoPanel infoPanel in mInfoPanels)
                {
                    infoPanel.setVisible(mUiVisible);
                }
            }
        }

        private void removePanel(GuiPanel panel)
        {
            if (panel != null)
            {
                GuiManager.Instance.removePanel(panel);
            }
        }

        public override void destroy()
        {
            // Nothing to remove when the game is left before loading ended (init not run).
            if (mInfoPanels != null)
            {
                foreach (GuiInfoPanel infoPanel in mInfoPanels)
                {
                    infoPanel.close();
                }
            }
            if (mTradePanel != null)
            {
                mTradePanel.destroy();
            }
            removePanel(mTopBar);
            removePanel(mMessagePanel);
            base.destroy();
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}
