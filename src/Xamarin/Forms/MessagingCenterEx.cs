/*
 * Wraps MessagingCenter so each message type supplies its own key. Subscribe reads the key from a
 * freshly constructed TMessage, and Send reads it from the instance being sent.
 */
using BririTro.Messages;
using System;
using Xamarin.Forms;

namespace Xamarin.Forms
{
    public static class MessagingCenterEx
    {
        public static void Subscribe<TSender, TMessage>(Object subscriber, Action<TSender, TMessage> callback) where TSender : class where TMessage : IMessage, new()
        {
            // A message is delivered only when the key of this new instance equals the key of the
            // sent instance. Keys therefore must not depend on instance data.
            TMessage message = new TMessage();
            MessagingCenter.Subscribe<TSender, TMessage>(subscriber, message.Key, callback);
        }

        public static void Send<TSender, TMessage>(TSender sender, TMessage instance) where TSender : class where TMessage : IMessage
        {
            MessagingCenter.Send<TSender, TMessage>(sender, instance.Key, instance);
        }
    }
}
