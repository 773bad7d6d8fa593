using System.Collections.Generic;

namespace Atom.Mvp
{
    /// <summary>
    /// Gestionnaire de Message Mvp, il permet de gerer les abonnements
    /// </summary>
    public class MvpMsgManager
    {
        /// <summary>
        /// Creating the instance is not locked, so the first access should happen before other
        /// threads use the manager.
        /// </summary>
        private static MvpMsgManager instance;
        private Dictionary<string, SubscriberList> message_subscribers;

        /// <summary>
        /// Private constructor for singleton
        /// </summary>
        private MvpMsgManager()
        {
            message_subscribers = new Dictionary<string, SubscriberList>();
        }

        /// <summary>
        /// The static access to the instance of this class.
        /// <param />
        /// This is a singleton class, therefore the list of messages and their
        /// listeners can be accessed without fear of inconsistency.
        /// </summary>
        /// <returns>The instance of this class.</returns>
        public static MvpMsgManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MvpMsgManager();
                }
                return instance;
            }
        }

        private Dictionary<string, SubscriberList> GetMessageSubscribers()
        {
            if (message_subscribers == null)
            {
                message_subscribers = new Dictionary<string, SubscriberList>();
            }
            return message_subscribers;
        }

        /// <summary>
        /// Sends the specified event to all objects that registered to it.
        /// <para>Each listener should implement <see cref="IMvpMsgObject" /> to ensure that it will</para>
        /// listen to this type of message.
        /// </summary>
        /// <param name="message">A string constant representing the id/name of the send type of message.</param>
        public void Send(string message, object args)
        {
            // Subscribers always get the message in this order: Major, Before, Normal, After.
            // Within a level, they get it in subscription order.
            if (GetMessageSubscribers().ContainsKey(message))
            {
                SubscriberList workList = ((SubscriberList)GetMessageSubscribers()[message]);
                Send(message, workList, MsgPriority.Major, args);
                Send(message, workList, MsgPriority.Before, args);
                Send(message, workList, MsgPriority.Normal, args);
                Send(message, workList, MsgPriority.After, args);
            }

        }

        /// <summary>
        /// Adds the specified calling object as a potential listener to the
        /// </summary>
        /// <param name="message">A string constant representing the message to listen to.</param>
        /// <param name="obj">
        /// The object that will potentially listen to the
        /// specified event.
        /// </param>"
        public void Subscribe(string message, IMvpMsgObject obj, MsgPriority level)
        {
            if (!GetMessageSubscribers().ContainsKey(message))
            {
                // A message key that has never been seen gets an empty list on first subscription.
                GetMessageSubscribers().Add(message, new SubscriberList(message));
            }
            SubscriberList subscriberList = ((SubscriberList)GetMessageSubscribers()[message]);
            if (subscriberList == null)
            {
                subscriberList = new SubscriberList(message);
            }
            if (!subscriberList.ContainsKey(level))
            {
                subscriberList.Add(level, new List<IMvpMsgObject>());
            }
            // Subscribing the same object twice at the same level is ignored, but the same object
            // can be listed at several levels and is then called once per level.
            if (!((List<IMvpMsgObject>)subscriberList[level]).Contains(obj))
            {
                subscriberList[level].Add(obj);
            }
        }

        /// <summary>
        /// Removes the specified calling object as a potential listener to the
        /// </summary>
        /// <param name="message">The type of message to remove the object from.</param>
        /// <param name="obj">
        /// The calling object absolutely wants to be removed as a listener.
        /// </param>
        public void Unsubscribe(string message, MvpObject obj)
        {
            if (!GetMessageSubscribers().ContainsKey(message))
            {
                return;
            }
            ((SubscriberList)GetMessageSubscribers()[message]).Remove(obj);
        }

        public void UnsubscribeForAllMsg(MvpObject obj)
        {
            foreach (KeyValuePair<string, SubscriberList> keyvaluepair in GetMessageSubscribers())
            {
                keyvaluepair.Value.Remove(obj);
            }
        }

        private void Send(string message, SubscriberList workList, MsgPriority subscriberLevel, object args)
        {
            if (workList != null && workList.ContainsKey(subscriberLevel) && workList[subscriberLevel] != null)
            {
                List<IMvpMsgObject> snapshot = new List<IMvpMsgObject>();
                // Handlers receive a snapshot of the list, so a handler can subscribe or
                // unsubscribe while the message is being delivered without breaking this loop.
                snapshot.AddRange(workList[subscriberLevel].ToArray());
                foreach (IMvpMsgObject presenter in snapshot)
                {
                    if (presenter != null)
                    {
                        // Delivery is synchronous on the calling thread; an exception from one
                        // handler stops delivery to the handlers after it.
                        presenter.OnMvpMsgreceived(message, args);
                    }
                }
            }
        }
    }
}
