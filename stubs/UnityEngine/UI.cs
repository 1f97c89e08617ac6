// Stand-in for Unity's engine: UnityEngine.UI (Text, Image, Mask and the selectable controls), state and events only.
// Stand-in only: Button.Press() is the way to press a button; it runs onClick when the button is active,
// enabled and interactable, as a click would.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;

		public virtual Texture mainTexture
		{
			get { return null; }
		}
	}

	public class Text : Graphic
	{
		string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}
	}

	public class Image : Graphic
	{
		float m_fillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}

		// The texture of the sprite shown, or null without a sprite.
		public override Texture mainTexture
		{
			get { return sprite != null ? sprite.texture : null; }
		}
	}

	public class Mask : MonoBehaviour
	{
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public virtual bool IsInteractable()
		{
			return interactable;
		}

		// Makes this the selected object of the current event system.
		public virtual void Select()
		{
			EventSystem eventSystem = EventSystem.current;
			if (eventSystem == null || eventSystem.alreadySelecting)
			{
				return;
			}
			eventSystem.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		// Stand-in only: presses the button.
		public void Press()
		{
			if (!isActiveAndEnabled || !IsInteractable())
			{
				return;
			}
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		bool m_isOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		// Setting a new value raises onValueChanged.
		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value)
				{
					return;
				}
				m_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		float m_value;
		float m_minValue;
		float m_maxValue = 1f;

		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue
		{
			get { return m_minValue; }
			set { m_minValue = value; Set(m_value); }
		}

		public float maxValue
		{
			get { return m_maxValue; }
			set { m_maxValue = value; Set(m_value); }
		}

		// Clamped to minValue..maxValue; a change raises onValueChanged.
		public float value
		{
			get { return m_value; }
			set { Set(value); }
		}

		void Set(float input)
		{
			float clamped = Mathf.Clamp(input, m_minValue, m_maxValue);
			if (m_value == clamped)
			{
				return;
			}
			m_value = clamped;
			onValueChanged.Invoke(clamped);
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		string m_text = "";

		public Text textComponent;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		// The name before Unity 5.3; the same event as onValueChanged.
		public OnChangeEvent onValueChange
		{
			get { return onValueChanged; }
			set { onValueChanged = value; }
		}

		public bool isFocused { get; private set; }

		// A new text is shown on textComponent and raises onValueChanged.
		public string text
		{
			get { return m_text; }
			set
			{
				value = value ?? "";
				if (m_text == value)
				{
					return;
				}
				m_text = value;
				if (textComponent != null)
				{
					textComponent.text = value;
				}
				onValueChanged.Invoke(value);
			}
		}

		public void ActivateInputField()
		{
			isFocused = true;
		}

		// Ends editing: raises onEndEdit with the text.
		public void DeactivateInputField()
		{
			if (!isFocused)
			{
				return;
			}
			isFocused = false;
			onEndEdit.Invoke(m_text);
		}
	}
}
