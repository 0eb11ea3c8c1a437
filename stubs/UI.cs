// Stand-in for Unity UI, its event system and TextMeshPro (no Unity on this machine): the controls keep their
// state (interactable, pressed, value, colour tint, text) and raise their events for real; nothing is drawn and
// nothing is ray-cast: the host delivers the pointer events to the control it means.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToList())
                listener();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToList())
                listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        // whether the pointer is over a UI element; the host sets it with each pointer event it sends
        public bool pointerIsOverUI { get; set; }

        protected override void OnEnable()
        {
            current = this;
        }

        /// <summary>
        /// The pointerId is ignored, and the result is the flag the host set, unlike Unity, which
        /// checks the given pointer against ray-cast UI.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerIsOverUI;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is not kept.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = PointerInputModule.kMouseLeftId;
        public InputButton button { get; set; }
    }

    public abstract class PointerInputModule : UIBehaviour
    {
        public const int kMouseLeftId = -1;
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public void SetColor(Color value)
        {
            color = value;
        }

        public Color GetColor()
        {
            return color;
        }
    }

    public sealed class CanvasGroup : Component
    {
        private bool interactableValue = true;

        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;

        public bool interactable
        {
            get { return interactableValue; }
            set
            {
                interactableValue = value;
                foreach (Selectable selectable in GetComponentsInChildren<Selectable>(true))
                    selectable.UpdateTint();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public bool fillCenter { get; set; } = true;
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    // a control that can be pressed; it tints its target graphic (at once, no fade) by its state
    public class Selectable : UIBehaviour
    {
        private bool interactableValue = true;
        private ColorBlock colorBlock = ColorBlock.defaultColorBlock;
        private bool isPointerDown;

        public Graphic targetGraphic { get; set; }

        public bool interactable
        {
            get { return interactableValue; }
            set { interactableValue = value; UpdateTint(); }
        }

        public ColorBlock colors
        {
            get { return colorBlock; }
            set { colorBlock = value; UpdateTint(); }
        }

        // interactable, and no canvas group above says otherwise
        public virtual bool IsInteractable()
        {
            if (!interactableValue)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                    return false;
            }
            return true;
        }

        protected bool IsPressed()
        {
            return IsActive() && isPointerDown;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            isPointerDown = true;
            UpdateTint();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            isPointerDown = false;
            UpdateTint();
        }

        protected override void OnEnable()
        {
            UpdateTint();
        }

        protected override void OnDisable()
        {
            isPointerDown = false;
            UpdateTint();
        }

        internal void UpdateTint()
        {
            if (targetGraphic == null)
                return;
            // Only the normal, pressed and disabled colours are used, unlike Unity, which also
            // tints for highlighted and selected states.
            Color tint = !IsInteractable() ? colorBlock.disabledColor : isPointerDown ? colorBlock.pressedColor : colorBlock.normalColor;
            targetGraphic.canvasRenderer.SetColor(tint * colorBlock.colorMultiplier);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : Events.UnityEvent<float>
        {
        }

        private float sliderValue;

        /// <summary>
        /// Setting minValue, maxValue or wholeNumbers stores the field only and leaves the current
        /// value as it was, unlike Unity, which clamps or rounds the value again and may raise
        /// onValueChanged.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // like Unity, setting the value from code also raises onValueChanged
        public float value
        {
            get { return sliderValue; }
            set
            {
                float newValue = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers)
                    newValue = Mathf.RoundToInt(newValue);
                if (newValue == sliderValue)
                    return;
                sliderValue = newValue;
                onValueChanged.Invoke(newValue);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }

        /// <summary>
        /// The drag handlers do nothing, so content is never moved, unlike Unity's ScrollRect,
        /// which scrolls the content with the drag.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class RectOffset
    {
        public int bottom { get; set; }
    }

    /// <summary>
    /// Padding and spacing are only stored and no children are arranged, unlike Unity, which lays
    /// out the child rects from them.
    /// </summary>
    public class VerticalLayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public float spacing { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv1;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();

        public int currentVertCount { get { return vertices.Count; } }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            vertices[i] = vertex;
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = string.Empty;
    }
}
