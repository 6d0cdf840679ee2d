using System;
using System.Collections.Generic;

/// <summary>
/// Global event bus. Listeners subscribe to one event class and are called, in the order they
/// were added, for each event whose runtime type is exactly that class.
/// </summary>
public static class EventManager
{
    public delegate void DelegateEvent<T>(T e) where T : GameEvent;

    // Keeps the delegate as given, for RemoveListener to compare, next to a caller that takes the
    // event as a GameEvent, so TriggerEvent can dispatch on the runtime type.
    private class Listener
    {
        public Delegate Original;
        public Action<GameEvent> Invoke;
    }

    private static readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();

    public static void AddListener<T>(DelegateEvent<T> listener) where T : GameEvent
    {
        if (listener == null)
            return;

        List<Listener> list;
        if (!listeners.TryGetValue(typeof(T), out list))
        {
            list = new List<Listener>();
            listeners.Add(typeof(T), list);
        }

        list.Add(new Listener
        {
            Original = listener,
            Invoke = e => listener((T)e)
        });
    }

    /// <summary>
    /// Removes one registration of the listener (the latest, as with delegate removal). A
    /// listener that is not registered is ignored. Delegates compare by target and method, so a
    /// new delegate for the same method removes the registered one.
    /// </summary>
    public static void RemoveListener<T>(DelegateEvent<T> listener) where T : GameEvent
    {
        if (listener == null)
            return;

        List<Listener> list;
        if (!listeners.TryGetValue(typeof(T), out list))
            return;

        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].Original.Equals(listener))
            {
                list.RemoveAt(i);
                break;
            }
        }

        if (list.Count == 0)
            listeners.Remove(typeof(T));
    }

    /// <summary>
    /// Calls the listeners registered for the event's runtime type. They are called from a copy
    /// taken at the start, so listeners added or removed meanwhile take effect from the next raise.
    /// </summary>
    public static void TriggerEvent<T>(T e) where T : GameEvent
    {
        if (e == null)
            throw new ArgumentNullException(nameof(e));

        List<Listener> list;
        if (!listeners.TryGetValue(e.GetType(), out list))
            return;

        Listener[] snapshot = list.ToArray();
        for (int i = 0; i < snapshot.Length; i++)
        {
            snapshot[i].Invoke(e);
        }
    }
}
