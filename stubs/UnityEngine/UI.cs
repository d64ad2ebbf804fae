// Stand-in for Unity's UI and events: components keep their values; changing a Slider or Toggle fires
// onValueChanged as in Unity. Nothing is drawn: Engine.ScreenText prints what a screen would show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();
        internal UnityEventBase CloneWith(Func<Delegate, Delegate> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = listeners.Select(map).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = string.Empty; }
    public class Image : Graphic { public Sprite sprite; }

    public struct ColorBlock { public Color normalColor; }

    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint }
        public Transition transition = Transition.ColorTint;
        /// <summary>
        /// Left all zero here, unlike Unity, where Selectable starts with
        /// ColorBlock.defaultColorBlock (normal color white).
        /// </summary>
        public ColorBlock colors;
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        float _value;
        public float value
        {
            get { return _value; }
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn;
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable { public string text = string.Empty; }

    /// <summary>
    /// This does nothing, unlike Unity, which rebuilds canvas layouts here.
    /// </summary>
    public class Canvas : Behaviour { public static void ForceUpdateCanvases() { } }
}
