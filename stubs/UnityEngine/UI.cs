// Stand-in for the Unity engine (not rebuilt here): the UI module and its events. Graphics keep their
// colour, sprite and text; a button hears pointer down, up and click from Host.Click, and a click
// runs its onClick only while it is active and interactable.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }
}
