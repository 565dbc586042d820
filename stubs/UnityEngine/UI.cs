// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events), pointer events
// (UnityEngine.EventSystems) and TextMeshPro's text component: the members the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired in a scene file: target object, method name, optional argument.</summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        public GameObject target;
        public string method;
        public object arg;

        public void Invoke(object dynamicArg)
        {
            if (target == null) return;
            if (method == "SetActive") { target.SetActive(Convert.ToBoolean(arg)); return; }
            foreach (var c in target.components)
            {
                var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                if (m == null) continue;
                var ps = m.GetParameters();
                Engine.Call(c, m, ps.Length == 0 ? null : new[] { GameObject.Convert(arg ?? dynamicArg, ps[0].ParameterType) });
                return;
            }
            Debug.LogError("no method " + method + " on " + target.name);
        }
    }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistent = new List<PersistentCall>();

        internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent = persistent.Select(p => new PersistentCall
            {
                target = p.target != null && map.TryGetValue(p.target, out var t) ? (GameObject)t : p.target,
                method = p.method,
                arg = p.arg
            }).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private UnityAction listeners;

        public void AddListener(UnityAction call) => listeners += call;

        public void Invoke()
        {
            foreach (var p in persistent.ToArray()) p.Invoke(null);
            listeners?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> listeners;

        public void AddListener(UnityAction<T0> call) => listeners += call;

        public void Invoke(T0 arg0)
        {
            foreach (var p in persistent.ToArray()) p.Invoke(arg0);
            listeners?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>
        /// Fires only PointerClick entries, since this stub handles clicks alone, while Unity's
        /// EventTrigger also dispatches enter, exit, down, up and other pointer events to their
        /// entries.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == EventTriggerType.PointerClick) entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>What `show` prints for this graphic, or null.</summary>
        internal virtual string ShownText => null;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        internal override string ShownText => string.IsNullOrEmpty(text) ? null : text;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Checks interactable only, while Unity also ignores the click when the button is not
            // active and enabled.
            if (interactable) onClick.Invoke();
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1;
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController { }

    /// <summary>
    /// An empty component that is no ILayoutSelfController, so ForceRebuildLayoutImmediate never
    /// resizes anything through it, unlike Unity's ContentSizeFitter; the layout groups below
    /// likewise arrange no children.
    /// </summary>
    public class ContentSizeFitter : MonoBehaviour { }

    public abstract class LayoutGroup : MonoBehaviour { }

    public class VerticalLayoutGroup : LayoutGroup { }

    public static class LayoutRebuilder
    {
        /// <summary>Runs each active ILayoutSelfController under rect, children first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform rect)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            foreach (Transform child in rect) ForceRebuildLayoutImmediate(child as RectTransform);
            foreach (var c in rect.gameObject.components.OfType<ILayoutSelfController>().ToArray())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                c.SetLayoutHorizontal();
                c.SetLayoutVertical();
            }
        }
    }
}

namespace TMPro
{
    /// <summary>TextMeshPro's UI text: a Graphic with text and a plain preferred size from its characters.</summary>
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
        public float fontSize = 36;

        internal override string ShownText => string.IsNullOrEmpty(text) ? null : text;

        public float preferredWidth => (text ?? string.Empty).Split('\n').Max(l => l.Length) * fontSize * 0.5f;
        public float preferredHeight => (text ?? string.Empty).Split('\n').Length * fontSize * 1.2f;
    }
}
