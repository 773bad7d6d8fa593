/*
 * Lazily created single message hub that maps each message name to its subscribers grouped by
 * priority. Send delivers synchronously on the caller's thread, walking the groups from Major to
 * After and calling subscribers in the order they subscribed. Subscribing the same object twice at
 * one priority has no effect, and each group is copied before delivery so handlers may subscribe
 * or unsubscribe while a message is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Atom.Office.AddIn.MvpMessage
{
    public class MvpMsgManager
    {
        private static MvpMsgManager _instance = null;

        Dictionary<string, SubscriberList> _registerList;
        private MvpMsgManager() {
            _registerList = new Dictionary<string, SubscriberList>();
        }

        public static MvpMsgManager Instance {
            get 
            {
                if (_instance == null )
                {
                    _instance = new MvpMsgManager();
                }
                return _instance;
            }
        }

        private Dictionary<string, SubscriberList> RegisterList {
            get {
                if (_registerList == null)
                {
                    _registerList = new Dictionary<string, SubscriberList>();
                }
                return _registerList;
            }
        }

        public void Send(string message, object args)
        {
            // Messages with no subscribers are dropped silently.
            if (RegisterList.ContainsKey(message))
            {
                SubscriberList list = RegisterList[message];
                // An exception from a subscriber propagates out of Send and stops delivery to all
                // later subscribers.
                Send(message, list, MsgPriority.Major, args);
                Send(message, list, MsgPriority.Before, args);
                Send(message, list, MsgPriority.Normal, args);
                Send(message, list, MsgPriority.After, args);
            }
        }

        public void Subscribe(string message, IMvpMsgObject obj, MsgPriority level)
        {
            if (!RegisterList.ContainsKey(message))
            {
                RegisterList.Add(message, new SubscriberList(message));
            }

            SubscriberList list = RegisterList[message];
            if (list == null)
            {
                list = new SubscriberList(message);
            }

            if ( !list.ContainsKey(level))
            {
                list.Add(level, new List<IMvpMsgObject>());
            }

            // An object may still subscribe to one message at several priorities, and it then
            // receives that message once per priority.
            if ( !list[level].Contains(obj))
            {
                list[level].Add(obj);
            }
        }

        public void Unsubscribe(string message, IMvpMsgObject obj)
        {
            if (!RegisterList.ContainsKey(message)) return;
            RegisterList[message].Remove(obj);
        }

        /// <summary>
        /// Removes the object from every priority of every message; the emptied names and groups
        /// stay registered.
        /// </summary>
        public void UnsubscribeForAllMsg(IMvpMsgObject obj)
        {
            foreach (var item in RegisterList)
            {
                item.Value.Remove(obj);
            }
        }
        
        private void Send(string message, SubscriberList list, MsgPriority priority, object args)
        {
            if (list == null) return;
            if (!list.ContainsKey(priority)) return;
            if (list[priority] == null) return;

            List<IMvpMsgObject> resList = new List<IMvpMsgObject>();
            resList.AddRange(list[priority].ToArray());
            foreach (IMvpMsgObject o in resList)
            {
                if (o == null) continue;
                o.OnMvpMsgreceived(message, args);
            }
        }
        
    }//end of class

    /// <summary>
    /// Subscribers for one message keyed by priority; Remove drops an object from every priority
    /// group.
    /// </summary>
    public class SubscriberList : Dictionary<MsgPriority, List<IMvpMsgObject>>
    {
        string _message = null;
        public SubscriberList(string message) {
            _message = message;
        }

        public void Remove(IMvpMsgObject obj)
        {
            foreach (List<IMvpMsgObject> subList in this.Values)
            {
                subList.Remove(obj);
            }
        }
    }

}
