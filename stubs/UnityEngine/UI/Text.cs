// Stand-in for UnityEngine.UI.Text: holds the string it shows.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string _text = string.Empty;

		public virtual string text { get { return _text; } set { _text = value ?? string.Empty; } }
	}
}
