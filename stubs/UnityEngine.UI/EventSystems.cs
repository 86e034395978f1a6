// Stand-in for UnityEngine.EventSystems (uGUI event system), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] private int m_DragThreshold = 10;

        // The first enabled event system. When the scene holds none, one is made on demand
        // (every uGUI scene carries one).
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                if (s_Systems.Count == 0)
                {
                    EventSystem made = new GameObject("EventSystem").AddComponent<EventSystem>();
                    if (!s_Systems.Contains(made))
                        s_Systems.Add(made);
                }
                return s_Systems[0];
            }
            set
            {
                s_Systems.Remove(value);
                s_Systems.Insert(0, value);
            }
        }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        protected virtual void OnEnable()
        {
            if (!s_Systems.Contains(this))
                s_Systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Systems.Remove(this);
        }

        // Hook (not Unity API): a click on `target`, sent to the IPointerClickHandler components of the first object
        // from `target` up its parents that has an active one (as the pointer input module does). False if none.
        public static bool Click(GameObject target)
        {
            GameObject handlerObject = FindHandlerObject<IPointerClickHandler>(target);
            if (handlerObject == null)
                return false;
            PointerEventData data = new PointerEventData(current);
            Send<IPointerClickHandler>(handlerObject, h => h.OnPointerClick(data));
            return true;
        }

        // Hook (not Unity API): a drag over `target` from `from` to `to` (screen pixels) in `steps` moves:
        // begin-drag, drag events, end-drag, to the first object up from `target` that handles IDragHandler.
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps = 5)
        {
            GameObject handlerObject = FindHandlerObject<IDragHandler>(target);
            if (handlerObject == null)
                return false;
            if (steps < 1)
                steps = 1;
            PointerEventData data = new PointerEventData(current);
            data.pressPosition = from;
            data.position = from;
            data.dragging = true;
            Send<IBeginDragHandler>(handlerObject, h => h.OnBeginDrag(data));
            Vector2 last = from;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 next = Vector2.Lerp(from, to, (float)i / steps);
                data.delta = next - last;
                data.position = next;
                last = next;
                Send<IDragHandler>(handlerObject, h => h.OnDrag(data));
            }
            data.dragging = false;
            Send<IEndDragHandler>(handlerObject, h => h.OnEndDrag(data));
            return true;
        }

        private static bool ShouldSend(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            return behaviour == null || behaviour.isActiveAndEnabled;
        }

        private static GameObject FindHandlerObject<T>(GameObject target) where T : class
        {
            Transform t = target != null ? target.transform : null;
            while (t != null)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (c is T && ShouldSend(c))
                        return t.gameObject;
                }
                t = t.parent;
            }
            return null;
        }

        // Exceptions in handlers are logged and the rest still run, as ExecuteEvents does.
        private static void Send<T>(GameObject target, Action<T> call) where T : class
        {
            foreach (Component c in target.GetComponents<Component>())
            {
                T handler = c as T;
                if (handler == null || !ShouldSend(c))
                    continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
