// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.EventSystems, CanvasGroup) and for
// TextMesh Pro (TMPro): the controls keep their values and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
    }
}

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.9608f, 0.9608f, 0.9608f),
            pressedColor = new Color(0.7843f, 0.7843f, 0.7843f),
            selectedColor = new Color(0.9608f, 0.9608f, 0.9608f),
            disabledColor = new Color(0.7843f, 0.7843f, 0.7843f, 0.502f),
            colorMultiplier = 1
        };
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private float m_FillAmount = 1;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Neither the pointer button nor the interactable flag of parent CanvasGroups is
            // checked here, unlike Unity's Button, which clicks only on the left button and only
            // while every enclosing group allows interaction.
            if (isActiveAndEnabled && interactable)
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set => m_Group = value;
        }

        /// <summary>
        /// A new value raises onValueChanged; a toggle turned on turns the others of its group off.
        /// </summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && m_Group != null)
                    m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in Object.FindObjectsOfType<Toggle>())
            {
                if (other != toggle && other.group == this)
                    other.isOn = false;
            }
        }
    }

    /// <summary>
    /// What Slider and the dropdowns share: a value whose change raises onValueChanged.
    /// </summary>
    public class ValueSelectable<T> : Selectable
    {
        public class ValueChangedEvent : UnityEvent<T> { }

        [SerializeField] private T m_Value;

        public ValueChangedEvent onValueChanged = new ValueChangedEvent();

        public T value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value))
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// The value is not clamped here, so 45 stays 45, unlike Unity's Slider, which clamps value to
    /// minValue..maxValue (0 and 1 by default) and rounds it when wholeNumbers is set.
    /// </summary>
    public class Slider : ValueSelectable<float> { }

    public class Scrollbar : Selectable { }

    /// <summary>
    /// What Dropdown and TMP_Dropdown share: their options and the chosen index.
    /// </summary>
    public class OptionList<TOption> : ValueSelectable<int>
    {
        public List<TOption> options = new List<TOption>();
    }

    [Serializable]
    public class OptionText
    {
        [SerializeField] private string m_Text;

        public OptionText(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get => m_Text;
            set => m_Text = value;
        }
    }

    /// <summary>
    /// The chosen index is neither clamped to the options nor ignored when the list is empty,
    /// unlike Unity's Dropdown, which clamps it to 0..options.Count - 1 and, while playing, ignores
    /// a set on an empty list.
    /// </summary>
    public class Dropdown : OptionList<Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : OptionText
        {
            public OptionData(string text) : base(text) { }
        }
    }

    /// <summary>
    /// What InputField and TMP_InputField share: the text and its event.
    /// </summary>
    public class TextInput : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : TextInput { }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// The value is stored as given, unlike Unity's ScrollRect, which derives it from the
        /// content's position and size and moves the content when it is set.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Nothing is laid out or drawn, so there is nothing to rebuild.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }
    }

    public class TMP_InputField : TextInput { }

    public class TMP_Dropdown : OptionList<TMP_Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : OptionText
        {
            public OptionData(string text) : base(text) { }
        }
    }
}
