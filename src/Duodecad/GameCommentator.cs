/*
 * Queues commentary strings and shows them one at a time, centred horizontally and 60 pixels above
 * the vertical middle of the screen, each for a little over 1500 ms of Environment.TickCount time.
 * HandleMessages must run regularly. It drops the front message once its time is up and keeps
 * restarting the clock of every waiting message, so each message's time effectively starts when it
 * reaches the front.
 */
using System;
using System.Collections.Generic;

using SyvoNia;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Duodecad
{
    public class GameCommentator
    {
        public class MessageContainer
        {
            public string MessageString;
            public int MessageTimer;
        };

        List<MessageContainer> MessageQueue = new List<MessageContainer>();

        /// <summary>
        /// Measured in milliseconds, since it is compared against differences in
        /// Environment.TickCount.
        /// </summary>
        private const int MESSAGE_PERSIST = 1500;

        public void AddMessage(String Message)
        {
            MessageContainer NewContainer = new MessageContainer();
            NewContainer.MessageString = Message;
            NewContainer.MessageTimer = Environment.TickCount;
            MessageQueue.Add(NewContainer);
        }

        public void HandleMessages()
        {
            if (MessageQueue.Count > 0)
            {
                if ((Environment.TickCount - MessageQueue[0].MessageTimer) > MESSAGE_PERSIST)
                    MessageQueue.RemoveAt(0);
                for (int x = MessageQueue.Count - 1; x > 0; x--)
                    MessageQueue[x].MessageTimer = Environment.TickCount;
            }
        }

        public void DrawMessages()
        {
            if (MessageQueue.Count > 0)
            {
                HS_Text.WriteText(
                    HS_Text.GameCommentryFont,
                    MessageQueue[0].MessageString,
                    (SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2) - (HS_Text.GetTextWidth(HS_Text.GameCommentryFont, MessageQueue[0].MessageString) / 2),
                    (SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height / 2) - 60, Color.White, true);
            }
        }
    }
}
