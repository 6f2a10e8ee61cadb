using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	Workaround for not being able to copy to that final screen buffer with a RenderBuffer.
//	
//	___structure___
//	Copies a render target to the specified back-buffer.
//	
//------------------------------------------------------------------------------
[ExecuteInEditMode]
public class MQCopyToScreenRT : MonoBehaviour
{
    /// <summary>
    /// Holds the render target that was active when a deferred-lighting render began. It stays null
    /// on other rendering paths.
    /// </summary>
    private RenderTexture activeRT;

    private void OnPreRender()
    {
        if (GetComponent<Camera>().actualRenderingPath == RenderingPath.DeferredLighting)
        {
            activeRT = RenderTexture.active;
        }
        else
        {
            activeRT = null;
        }
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // Copies into the captured target only when the formats match. The final blit to dest
        // always runs, so the image chain continues either way.
        if (GetComponent<Camera>().actualRenderingPath == RenderingPath.DeferredLighting && activeRT)
        {
            if (src.format == activeRT.format)
            {
                Graphics.Blit(src, activeRT);
            }
            else
            {
                Debug.LogWarning("Cant resolve texture, because of different formats!");
            }
        }

        Graphics.Blit(src, dest);
    }
}
