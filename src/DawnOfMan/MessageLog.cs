/*
 * Keeps the most recent 32 messages for display, each with optional icons and either a target
 * entity or a world position. Every public add overload passes into one private add. That add logs
 * the text, raises the message event, and then either folds the message into the previous entry or
 * appends a new one, dropping the oldest. clearTarget removes references to a given entity from
 * the stored messages.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// A message of the log: Log is the text shown for a condensed run of Count messages.
    /// </summary>
    public class Message
    {
        public string Text;
        /// <summary>
        /// Optional; when null, condensing compares Text instead.
        /// </summary>
        public string Log;
        public Texture2D Icon;
        public Texture2D SecondIcon;
        public PhysicalEntity Target;
        public Vector3? Position;
        public MessageFlags Flags;
        /// <summary>
        /// Time.time of the first add, moved forward each time a later message is condensed into
        /// this one.
        /// </summary>
        public float Time;
        /// <summary>
        /// How many messages this entry stands for; starts at 1 and grows with each condensed
        /// message.
        /// </summary>
        public int Count = 1;
    }

    /// <summary>
    /// The game's messages, kept for the GUI to show (created by EntityManager).
    /// </summary>
    public class MessageLog : TransientSingleton<MessageLog>
    {
        /// <summary>
        /// When a 33rd entry is appended, the oldest is removed.
        /// </summary>
        private const int MaxMessages = 32;

        private List<Message> mMessages = new List<Message>();

        public void add(string text, Texture2D icon, PhysicalEntity target)
        {
            add(text, null, icon, null, target, null, MessageFlags.None);
        }

        public void add(string text, Texture2D icon, Vector3 position, MessageFlags flags)
        {
            add(text, null, icon, null, null, position, flags);
        }

        public void add(string text, Texture2D icon, Texture2D secondIcon, PhysicalEntity target, MessageFlags flags)
        {
            add(text, null, icon, secondIcon, target, null, flags);
        }

        public void add(string text, string log, Texture2D icon, Texture2D secondIcon, Vector3 position, MessageFlags flags)
        {
            add(text, log, icon, secondIcon, null, position, flags);
        }

        /// <summary>
        /// A condensable message with the same log (else text) as the last one adds to its count.
        /// </summary>
        private void add(string text, string log, Texture2D icon, Texture2D secondIcon, PhysicalEntity target, Vector3? position, MessageFlags flags)
        {
            Debug.Log("Message: " + text);
            // The event is raised for every add, condensed or not.
            EventManager.CurrentInstance.onMessage();
            Message last = mMessages.Count > 0 ? mMessages[mMessages.Count - 1] : null;
            // Both the new and the last message must be Condensable and share the same key, Log
            // when set, else Text; e.g. two messages with the same Log but different Text
            // condense. Only the last entry is checked, so any other message in between starts a
            // new run.
            if ((flags & MessageFlags.Condensable) != 0 && last != null && (last.Flags & MessageFlags.Condensable) != 0 && (last.Log ?? last.Text) == (log ?? text))
            {
                last.Count++;
                last.Time = Time.time;
                return;
            }
            Message message = new Message();
            message.Text = text;
            message.Log = log;
            message.Icon = icon;
            message.SecondIcon = secondIcon;
            message.Target = target;
            message.Position = position;
            message.Flags = flags;
            message.Time = Time.time;
            mMessages.Add(message);
            // At most one entry can be over the cap, since each add appends at most one.
            if (mMessages.Count > MaxMessages)
            {
                mMessages.RemoveAt(0);
            }
        }

        public void clearTarget(PhysicalEntity entity)
        {
            foreach (Message message in mMessages)
            {
                // Matched by reference; the message itself stays, only its target is cleared.
                if (message.Target == entity)
                {
                    message.Target = null;
                }
            }
        }

        public List<Message> getMessages()
        {
            return mMessages;
        }
    }
}
