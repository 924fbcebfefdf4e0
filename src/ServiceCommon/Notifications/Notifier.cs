using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TELVILIO.Utils;
using UT.Models;

namespace TELVILIO.ServiceCommon.Notifications
{
    /// <summary>
    /// Hands the back end's notifications to the subscribers of each topic.
    /// The notification broker of the real back end is not rebuilt: Publish is where it delivers.
    /// </summary>
    public static class Notifier
    {
        private static ConcurrentDictionary<string, KeyValuePair<string, Action<object>>> Queues = new ConcurrentDictionary<string, KeyValuePair<string, Action<object>>>();

        public static utinstance Instance { get; private set; }

        public static void Initialize(utinstance instance)
        {
            Instance = instance;
        }

        public static string Subscribe<T>(string topic, Action<Message<T>> action)
        {
            string queueName = topic + "." + Guid.NewGuid().ToString("N");
            Queues[queueName] = new KeyValuePair<string, Action<object>>(topic, data => action(new Message<T>() { Data = data.To<T>() }));
            return queueName;
        }

        public static bool Unsubscribe(string queueName)
        {
            KeyValuePair<string, Action<object>> queue;
            return Queues.TryRemove(queueName, out queue);
        }

        public static void Publish(string topic, object data)
        {
            foreach (KeyValuePair<string, Action<object>> queue in Queues.Values.Where(o => o.Key == topic).ToList())
            {
                queue.Value(data);
            }
        }
    }
}
