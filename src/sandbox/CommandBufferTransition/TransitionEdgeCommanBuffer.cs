/*
 * Draws one mesh at pos after each camera finishes rendering, for a limited time, by adding a
 * command buffer per camera. OnEnable stamps the material's time offset and speed, clears old
 * buffers and turns on depth for the main camera. OnPreRender records a buffer once per camera and
 * tracks it in m_Cameras. Update disables the component after duration seconds, and OnDisable
 * removes every buffer. Because buffers are recorded once, changes to pos, _mesh or meshMaterial
 * only show after the component is disabled and enabled again.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TransitionEdgeCommanBuffer : MonoBehaviour {
    public Mesh _mesh;
    public Material meshMaterial;
    public Vector3 pos;
    public float duration;

    /// <summary>
    /// Distance the transition covers; it is used only as the divisor that sets the shader speed.
    /// </summary>
    public float dist;

    /// <summary>
    /// Time.time at the last OnEnable, used by Update to measure elapsed time.
    /// </summary>
    private float started;

    /// <summary>
    /// One command buffer per camera; a key's presence marks that camera as already set up.
    /// </summary>
    private Dictionary<Camera, CommandBuffer> m_Cameras = new Dictionary<Camera, CommandBuffer>();
    private void Cleanup()
    {
        foreach (var cam in m_Cameras)
        {
            // A destroyed camera compares false in Unity, so removal is skipped, but Clear still
            // drops its entry.
            if (cam.Key)
            {
                cam.Key.RemoveCommandBuffer(CameraEvent.AfterEverything, cam.Value);
            }

        }
        m_Cameras.Clear();
    }
    public void OnEnable()
    {
       
        meshMaterial.SetFloat("_TimeOffset", Time.time);
        // Speed is duration over dist, e.g. 0.5 / 100 = 0.005; a dist of 0 gives infinity in float
        // division.
        meshMaterial.SetFloat("_Speed", duration / dist);
        started = Time.time;
        // Clearing here makes each enable record fresh buffers with the current pos and material.
        Cleanup();
        // Depth is only raised from None, so an existing depth or normals mode is left as is.
        if (Camera.main.depthTextureMode == DepthTextureMode.None)
            Camera.main.depthTextureMode = DepthTextureMode.Depth;
    }

    void Update()
    {
        // With duration 0.5, the first frame more than 0.5 s after enabling disables it, which
        // runs OnDisable.
        if ((Time.time - started) > duration) this.enabled = false;
    }
    void OnDisable()
    {
        Cleanup();
    }

    // Whenever a camera renders, add the edge mesh command buffer to it once
    void OnPreRender()
    {
        // If the object is inactive or disabled, buffers are removed instead of added.
        bool isActive = gameObject.activeInHierarchy && enabled;
        if (!isActive)
        {
            Cleanup();
            return;
        }

        Camera cam = Camera.current;
        if (!cam)
            return;

        CommandBuffer buf = null;
        // Returning here keeps each camera at a single buffer, recorded on the first render after
        // enabling.
        if (m_Cameras.ContainsKey(cam))
            return; // command buffer already done

        buf = new CommandBuffer();
        buf.name = "Transition Edge";
        m_Cameras[cam] = buf;

      
        // The mesh is placed at pos with no rotation and unit scale.
        buf.DrawMesh(_mesh, Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one), meshMaterial);

        m_Cameras[cam] = buf;

        // set command buffer to execute after everything else has rendered
        cam.AddCommandBuffer(CameraEvent.AfterEverything, buf);


    }
}
