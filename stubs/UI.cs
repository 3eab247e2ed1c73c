// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events, UnityEngine.EventSystems)
// and TextMeshPro's TMP_Text: plain components that hold what the game sets on them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        /// <summary>
        /// Listeners are called from the live list, so one that adds a listener during Invoke makes
        /// List.ForEach throw; Unity's UnityEvent calls a copy taken before the call.
        /// </summary>
        public void Invoke() => calls.ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0) => calls.ForEach(call => call(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public enum EventTriggerType { PointerDown, PointerUp }

    public class EventTrigger : Component
    {
        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }

        public List<Entry> triggers = new List<Entry>();

        // Host: the event system's calls.
        public void OnPointerDown(PointerEventData eventData) => Run(EventTriggerType.PointerDown, eventData);

        public void OnPointerUp(PointerEventData eventData) => Run(EventTriggerType.PointerUp, eventData);

        void Run(EventTriggerType type, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == type) entry.callback.Invoke(eventData);
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public static System.Action<TMP_Text> changed; // host: told of every change of a text
        [UnityEngine.SerializeField] string shown = "";

        public string text
        {
            get => shown;
            set
            {
                bool change = shown != value;
                shown = value;
                if (change) changed?.Invoke(this);
            }
        }
    }
}
