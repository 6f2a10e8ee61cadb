// Stand-in for the Standard Assets image effect DepthOfFieldScatter (Unity 5, global namespace as src uses it): holds its focus settings; nothing is rendered.
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
	public float focalLength = 10f;
	public float focalSize = 0.05f;
	public Transform focalTransform;
}
