// Stand-in for UnityEngine.UI.InputField (engine stand-in): text (each character passed through onValidateInput when set) fires
// onValueChange when it changes; ActivateInputField focuses, DeactivateInputField (also on deselect) ends the edit and fires onEndEdit.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChange { get; set; } = new OnChangeEvent();
		public OnValidateInput onValidateInput { get; set; }
		public bool isFocused { get; private set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (onValidateInput != null)
				{
					string s = "";
					foreach (char c in v)
					{
						char r = onValidateInput(s, s.Length, c);
						if (r != '\0') s += r;
					}
					v = s;
				}
				if (v == m_Text) return;
				m_Text = v;
				onValueChange.Invoke(m_Text);
			}
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			isFocused = true;
		}

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
	}
}
