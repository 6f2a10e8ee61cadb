// Stand-in for the Standard Assets image effect ScreenOverlay (Unity 5, global namespace as src uses it): holds its texture, blend mode and intensity; nothing is rendered.
using UnityEngine;

public class ScreenOverlay : MonoBehaviour
{
	public enum OverlayBlendMode
	{
		AlphaBlend
	}

	/// <summary>
	/// AlphaBlend is the default here; the Standard Assets script defaults to Overlay.
	/// </summary>
	public OverlayBlendMode blendMode = OverlayBlendMode.AlphaBlend;
	public float intensity = 1f;
	public Texture2D texture;
}
