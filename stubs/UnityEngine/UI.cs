// Stand-in for Unity's UI and event system, written for this project's build: images, buttons with
// click events, and the pointer messages, which the start program sends with EventSystem.Enter/Exit/Click.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        private float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click counts while the button and every canvas group above it are interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            bool groupsAllow = true;
            for (Transform t = transform; t != null; t = t.parent)
                groupsAllow &= t.gameObject.components.OfType<CanvasGroup>().All(g => !g.enabled || g.interactable);
            // Any click counts in this stub; Unity's Button ignores clicks that are not from the
            // left mouse button.
            if (interactable && isActiveAndEnabled && groupsAllow) onClick.Invoke();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored and no position or button is stored, unlike Unity's
        /// PointerEventData.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }

        private static void Send<T>(GameObject target, System.Action<T, PointerEventData> call)
        {
            var data = new PointerEventData(current);
            // Only the target's own components are called; in Unity a click is passed up to the
            // nearest parent that handles it.
            foreach (Component c in target.components.ToList())
                if (c is T handler && (c is not Behaviour b || b.isActiveAndEnabled) && !c.destroyed) call(handler, data);
        }

        /// <summary>The pointer enters the object.</summary>
        public static void Enter(GameObject target) => Send<IPointerEnterHandler>(target, (h, d) => h.OnPointerEnter(d));

        /// <summary>The pointer leaves the object.</summary>
        public static void Exit(GameObject target) => Send<IPointerExitHandler>(target, (h, d) => h.OnPointerExit(d));

        /// <summary>Press and release on the object: down, up, then click.</summary>
        public static void Click(GameObject target)
        {
            Send<IPointerDownHandler>(target, (h, d) => h.OnPointerDown(d));
            Send<IPointerUpHandler>(target, (h, d) => h.OnPointerUp(d));
            Send<IPointerClickHandler>(target, (h, d) => h.OnPointerClick(d));
        }
    }
}
