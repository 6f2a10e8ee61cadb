// Stand-in for UnityEngine.UI.Image: a coloured UI picture (colour and enabled are all src uses).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
	}
}
