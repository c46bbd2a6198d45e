// Stand-in for UnionAssets.FLE (event dispatcher library): listeners by event name, called on dispatch.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
    public delegate void EventHandlerFunction();
    public delegate void DataEventHandlerFunction(CEvent e);

    public class CEvent
    {
        public string name;
        public object data;
        public EventDispatcher dispatcher;

        public CEvent(string name, object data, EventDispatcher dispatcher)
        {
            this.name = name;
            this.data = data;
            this.dispatcher = dispatcher;
        }
    }

    public class EventDispatcher : MonoBehaviour
    {
        Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

        public void addEventListener(string eventName, EventHandlerFunction handler) { Add(eventName, handler); }
        public void addEventListener(string eventName, DataEventHandlerFunction handler) { Add(eventName, handler); }

        void Add(string eventName, Delegate handler)
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(eventName, out list)) listeners[eventName] = list = new List<Delegate>();
            if (!list.Contains(handler)) list.Add(handler);
        }

        // Listeners added or removed by a listener take effect from the next dispatch.
        public void dispatch(string eventName, object data = null)
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(eventName, out list)) return;
            CEvent e = new CEvent(eventName, data, this);
            foreach (Delegate d in list.ToArray())
            {
                if (d is EventHandlerFunction plain) plain();
                else ((DataEventHandlerFunction)d)(e);
            }
        }

        public void clearEvents()
        {
            listeners.Clear();
        }
    }
}
