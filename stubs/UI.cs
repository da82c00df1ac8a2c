// Stand-in for the Unity engine's UI package (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems) and for TextMesh Pro.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : MonoBehaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> _listeners = new List<Action>();
        public void AddListener(Action call) => _listeners.Add(call);
        public void Invoke() => _listeners.ForEach(l => l());
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> _listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => _listeners.Add(call);
        public void Invoke(T value) => _listeners.ForEach(l => l(value));
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem _current;
        /// <summary>
        /// This creates an EventSystem when none exists, while in Unity current is null until one
        /// is in the scene.
        /// </summary>
        public static EventSystem current => _current ??= new EventSystem();
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped here, while Unity's BaseEventData keeps the one it
        /// is given.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture2D texture;
    }

    public class Text : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite selectedSprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image;
        public SpriteState spriteState;

        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();

        /// <summary>A click or submit press: only an active button that can be interacted with fires.</summary>
        public void OnSubmit(BaseEventData eventData)
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.interactable) return;
            if (gameObject.activeInHierarchy && interactable) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
        float _value;

        /// <summary>Kept between minValue and maxValue; a change raises onValueChanged.</summary>
        public float value
        {
            get => _value;
            set
            {
                var clamped = Math.Clamp(value, minValue, maxValue);
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
