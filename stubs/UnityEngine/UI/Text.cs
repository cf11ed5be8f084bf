// Stand-in for UnityEngine.UI.Text and UnityEngine.TextGenerator (engine stand-in): the text is kept; its layout sizes are a plain
// estimate (one line per text line, at the default font size), as no font is rendered.
namespace UnityEngine
{
	public class TextGenerator
	{
		public int lineCount { get; internal set; }
	}
}

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		const float kLineHeight = 14f * 1.15f, kCharWidth = 14f * 0.5f;
		string m_Text = "";
		readonly TextGenerator m_Generator = new TextGenerator();

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
		public TextAnchor alignment { get; set; }

		public TextGenerator cachedTextGenerator
		{
			get { m_Generator.lineCount = lines.Length; return m_Generator; }
		}
		string[] lines => m_Text.Length == 0 ? new string[0] : m_Text.Split('\n');

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual float minWidth => 0f;
		public virtual float preferredWidth { get { int w = 0; foreach (string l in lines) w = System.Math.Max(w, l.Length); return w * kCharWidth; } }
		public virtual float flexibleWidth => -1f;
		public virtual float minHeight => 0f;
		public virtual float preferredHeight => lines.Length * kLineHeight;
		public virtual float flexibleHeight => -1f;
		public virtual int layoutPriority => 0;
	}
}
