// Stand-in for the PartaGames Android local notifications plugin: a table of pending notifications by id, and the channels; shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PartaGames.Android
{
    public class LocalNotificationUnity
    {
        internal sealed class Channel
        {
            public string Id;
            public string Name;
            public string Description;
        }

        internal sealed class Notification
        {
            public int Id;
            public string ChannelId;
            public string Title;
            public string Message;
            public DateTime Time;
        }

        // The device's state, for tests to read (cleared at StandIn.Engine.Reset).
        internal static readonly Dictionary<string, Channel> Channels = new Dictionary<string, Channel>();
        internal static readonly SortedDictionary<int, Notification> Pending = new SortedDictionary<int, Notification>();

        static LocalNotificationUnity()
        {
            StandIn.Engine.Resetting += delegate
            {
                Channels.Clear();
                Pending.Clear();
            };
        }

        public static void CreateChannel(string identifier, string name, string description)
        {
            Channels[identifier] = new Channel { Id = identifier, Name = name, Description = description };
        }

        // A notification sent again with the same id replaces the pending one.
        public static void SendNotification(string channelId, string title, string message, DateTime dateTime, int id)
        {
            Pending[id] = new Notification { Id = id, ChannelId = channelId, Title = title, Message = message, Time = dateTime };
            Debug.Log("LocalNotification: scheduled " + id + " at " + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + ": " + message);
        }

        public static void CancelNotification(int id)
        {
            Pending.Remove(id);
        }
    }
}
