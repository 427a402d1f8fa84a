/*
 * An immutable description of one context action: its type, the GameAction bound to it and the
 * flags saying what it requires.
 */
using System;

namespace DawnOfMan
{
    /// <summary>
    /// Each value is its own bit so the requirements can be combined: RequiresPlayerTeam |
    /// RequiresPriority is 3.
    /// </summary>
    [Flags]
    public enum ContextActionFlags
    {
        None = 0,
        RequiresPlayerTeam = 1 << 0,
        RequiresPriority = 1 << 1
    }

    /// <summary>
    /// An action offered for a selected entity, optionally bound to a game action (key).
    /// </summary>
    public class ContextAction
    {
        private ContextActionType mType;
        private GameAction mGameAction;
        private ContextActionFlags mFlags;

        /// <summary>
        /// GameAction.Count is the value used when no game action is given.
        /// </summary>
        public ContextAction(ContextActionType type, ContextActionFlags flags) : this(type, GameAction.Count, flags)
        {
        }

        public ContextAction(ContextActionType type, GameAction gameAction, ContextActionFlags flags)
        {
            mType = type;
            mGameAction = gameAction;
            mFlags = flags;
        }

        public ContextActionType getType()
        {
            return mType;
        }

        public GameAction getGameAction()
        {
            return mGameAction;
        }

        public ContextActionFlags getFlags()
        {
            return mFlags;
        }
    }
}
