// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): Canvas, Graphic, Image,
// RawImage, Text, Selectable, Button, VerticalLayoutGroup, UnityEvent and EventTrigger. Nothing is drawn; taps come from
// StandIn.Click.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        // An overlay canvas with no canvas above it covers the screen: it sits at the screen's centre, so world positions
        // under it are pixels.
        internal override void EngineAwake()
        {
            if (renderMode == RenderMode.ScreenSpaceOverlay && (transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null))
                transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Carries no position, button or pointer id, unlike Unity's PointerEventData.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>All pointer handlers are public virtual.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Each handler is empty, unlike Unity, where it runs the trigger's entries for that event
        /// type.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    /// <summary>The stand-in's event system: a tap on an object (StandIn.Click).</summary>
    public class EventSystem : UIBehaviour
    {
        internal static bool Tap(GameObject go)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy) return false;
            var data = new PointerEventData(null);
            Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            if (Object.IsNull(go) || !go.activeInHierarchy) return true;
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            if (!Object.IsNull(go)) Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            return true;
        }

        /// <summary>A finger down on a UI object, or up from the one it went down on: its pointer-down or pointer-up handlers.</summary>
        internal static void Pointer(GameObject go, bool down)
        {
            if (Object.IsNull(go)) return;
            var data = new PointerEventData(null);
            if (down) Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            else Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        }

        /// <summary>To the handlers of the nearest object (go or an ancestor) that has one, as ExecuteEvents.ExecuteHierarchy does.</summary>
        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                // Components that are not Behaviours are passed over, while Unity also sends to
                // those.
                foreach (var c in t.gameObject.components) if (!c.destroyed && c is T h && c is Behaviour b && b.isActiveAndEnabled) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (var h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Engine.Report(e); }
                }
                return;
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A listener wired as the inspector wires it: target object, method name and an optional argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
        [SerializeField] internal object argument;
        [SerializeField] internal bool hasArgument;

        internal void Invoke()
        {
            if (Object.IsNull(target)) return;
            int argc = hasArgument ? 1 : 0;
            MethodInfo m = Messages.Find(target.GetType(), methodName, argc);
            if (m == null)
            {
                Debug.LogError("Persistent listener: no method " + methodName + " with " + argc + " argument(s) on " + target.GetType().Name);
                return;
            }
            object[] args = hasArgument ? new[] { Messages.Convert(argument, m.GetParameters()[0].ParameterType) } : null;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();

        /// <summary>Stand-in: wires target.methodName as the inspector does (copied and re-targeted by Instantiate).</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        /// <summary>Stand-in: as above, with the inspector's single argument (int, float, string, bool or Object).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        /// <summary>Removes the runtime (AddListener) listeners, as in Unity; persistent ones stay.</summary>
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            foreach (var c in m_PersistentCalls.ToArray()) c.Invoke();
            foreach (var c in calls.ToArray()) c();
        }
    }
}

namespace UnityEngine.UI
{
    using UIBehaviour = UnityEngine.EventSystems.UIBehaviour;

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        /// <summary>
        /// raycastTarget is only stored: a tap reaches the object whatever its value, unlike Unity,
        /// whose raycaster skips graphics that have it off.
        /// </summary>
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Only an Image with a sprite is resized, to the sprite's rect size with no
        /// pixels-per-unit scaling; a RawImage stays as it is, unlike Unity, where it takes its
        /// texture's size.
        /// </summary>
        public void SetNativeSize()
        {
            var sp = this is Image i ? i.sprite : null;
            if (sp != null && rectTransform != null) rectTransform.sizeDelta = sp.rect.size;
        }
    }

    public class Image : Graphic
    {
        public enum Type { Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// Filled is the only member and so the default, unlike Unity, where an Image starts as
        /// Simple.
        /// </summary>
        public Type type;
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public float lineSpacing = 1f;
        public bool resizeTextForBestFit;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    /// <summary>interactable, transition, colours and sprite states are kept; pointer handlers are public virtual.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { ColorTint, SpriteSwap }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] Graphic m_TargetGraphic;

        /// <summary>
        /// interactable only gates Button clicks here: no colour tint or sprite swap is ever
        /// applied and canvas groups are not consulted, unlike Unity.
        /// </summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        /// <summary>The target graphic as an Image (the object's own Image when no target graphic was set).</summary>
        public Image image
        {
            get => m_TargetGraphic as Image ?? (m_TargetGraphic == null ? GetComponent<Image>() : null);
            set => m_TargetGraphic = value;
        }
        public bool IsInteractable() => m_Interactable;

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>Raises onClick when active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>Stacks the active children from the top by their heights, spacing apart (each frame).</summary>
    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>
        /// Children are placed from sizeDelta alone, centred at x 0, with no padding, alignment or
        /// child resizing, unlike Unity, which lays out by preferred sizes and the group's
        /// settings.
        /// </summary>
        void Update()
        {
            float top = ((RectTransform)transform).sizeDelta.y / 2f;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                var rect = child as RectTransform;
                float height = rect != null ? rect.sizeDelta.y : 0f;
                child.localPosition = new Vector3(0f, top - height / 2f, child.localPosition.z);
                top -= height + spacing;
            }
        }
    }
}
