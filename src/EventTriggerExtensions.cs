/*
 * Adds a typed listener to an EventTrigger. A new entry for the given event type wraps the
 * callback and casts each event's data to PointerEventData, which throws for events that carry
 * other data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Mirror;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public static class EventTriggerExtensions
{
    // Helper method to add event trigger listeners
    public static void AddListener(this EventTrigger trigger, EventTriggerType eventType, Action<PointerEventData> listener)
    {
        var entry = new EventTrigger.Entry { eventID = eventType };
        entry.callback.AddListener((data) => listener((PointerEventData)data));
        trigger.triggers.Add(entry);
    }
}
