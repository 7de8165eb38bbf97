// Stand-in for Unity's UnityEngine.UI.InputField; the text device types into it (plain, no engine).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] private Text m_TextComponent;
		[SerializeField] private Graphic m_Placeholder;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private string m_Text = string.Empty;

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }

		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }

		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; UpdateLabel(); } }

		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }

		public string text { get { return m_Text; } set { SetText(value); } }

		private void OnEnable()
		{
			UpdateLabel();
		}

		private void SetText(string value)
		{
			if (m_Text == value)
				return;
			value ??= string.Empty;
			// Only the character limit is applied. Unlike Unity, the content type filters no
			// characters, so an IntegerNumber field keeps letters.
			m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
			onValueChanged.Invoke(m_Text);
			UpdateLabel();
		}

		// As Unity: the text child shows the text (asterisks for passwords); the placeholder shows while it is empty.
		private void UpdateLabel()
		{
			if (m_Placeholder != null)
				m_Placeholder.enabled = m_Text.Length == 0;
			if (m_TextComponent != null) {
				bool hidden = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
				m_TextComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
			}
		}

		internal void SendOnEndEdit()
		{
			onEndEdit.Invoke(m_Text);
		}
	}
}
