// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T>, UnityAction): listeners are called in
// the order they were added; adding and invoking are safe from any thread.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Only listeners added in code exist here; Unity's UnityEventBase also calls persistent
    /// listeners set in the Inspector, which RemoveAllListeners leaves in place.
    /// </summary>
    public abstract class UnityEventBase
    {
        private Delegate[] listeners = new Delegate[0];
        private readonly object listenersLock = new object();

        protected void Add(Delegate listener)
        {
            lock (listenersLock)
            {
                var grown = new Delegate[listeners.Length + 1];
                listeners.CopyTo(grown, 0);
                grown[listeners.Length] = listener;
                listeners = grown;
            }
        }

        protected void Remove(Delegate listener)
        {
            lock (listenersLock)
            {
                int index = Array.IndexOf(listeners, listener);
                if (index < 0)
                    return;
                var shrunk = new Delegate[listeners.Length - 1];
                Array.Copy(listeners, 0, shrunk, 0, index);
                Array.Copy(listeners, index + 1, shrunk, index, shrunk.Length - index);
                listeners = shrunk;
            }
        }

        public void RemoveAllListeners()
        {
            lock (listenersLock)
            {
                listeners = new Delegate[0];
            }
        }

        protected Delegate[] Listeners => listeners;
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Listeners)
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners)
                call(arg0);
        }
    }
}
