// Stand-in for the Standard Assets image effect BloomAndLensFlares (Unity 5, global namespace as src uses it): holds its intensity; nothing is rendered.
using UnityEngine;

public class BloomAndLensFlares : MonoBehaviour
{
	public float bloomIntensity = 1f;
}
