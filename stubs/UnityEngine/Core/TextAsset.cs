// Stand-in for Unity's UnityEngine.TextAsset: the text of a file under Resources (plain).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly string m_Text;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			m_Text = text;
		}

		public string text { get { return m_Text; } }

		public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }

		public override string ToString()
		{
			return m_Text;
		}
	}
}
