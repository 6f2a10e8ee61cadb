// Stand-in for the Standard Assets image effect ColorCorrectionCurves (Unity 5, global namespace as src uses it): nothing is rendered.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
}
