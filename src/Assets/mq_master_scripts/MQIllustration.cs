/*
 * Applies an illustration shader to Camera.main after deferred lighting. Before each render, the
 * camera's CommandBuffer is created and attached at CameraEvent.AfterLighting once, then cleared
 * and refilled every frame. The refill binds GBuffer0 as the global _Albedo and blits the current
 * target through the material onto itself. The material is created lazily and hidden from saving.
 * OnDisable detaches every buffer, empties the map and destroys the material, so the next render
 * builds them all again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

public class MQIllustration : MonoBehaviour
{
	public Shader							_IllustrationShader			= null;
	private Material						_IllustrationMaterial		= null;
	private Dictionary<Camera, CommandBuffer>   m_Cameras = new Dictionary<Camera, CommandBuffer> ();

	public void OnDisable ()
	{
		foreach		( KeyValuePair<Camera, CommandBuffer>	pair		in m_Cameras )
		{
			// Skips cameras that have been destroyed since their buffer was added.
			if ( pair.Key )
			{
				pair.Key.RemoveCommandBuffer ( CameraEvent.AfterLighting, pair.Value );
			}
		}
		
		m_Cameras.Clear ();
		
		DestroyImmediate ( _IllustrationMaterial );
	}
	
	public void OnPreRender ()
	{
		Camera cam	= Camera.main;
		
		if ( !cam )
			return;
		
		if ( !_IllustrationMaterial )
		{
			_IllustrationMaterial			= new Material ( _IllustrationShader );
			_IllustrationMaterial.hideFlags	= HideFlags.HideAndDontSave;
		}
		
		CommandBuffer	cameraCommandBuffer		= new CommandBuffer ();
		
		// Reusing and clearing the stored buffer keeps exactly one buffer attached per camera
		// instead of adding a new one each frame.
		if ( m_Cameras.ContainsKey ( cam ) )
		{
			cameraCommandBuffer = m_Cameras[ cam ];
			cameraCommandBuffer.Clear();
		}
		else
		{
			cameraCommandBuffer				= new CommandBuffer();
			cameraCommandBuffer.name		= "Deferred custom lights";
			m_Cameras [ cam ]				= cameraCommandBuffer;
			cam.AddCommandBuffer ( CameraEvent.AfterLighting, cameraCommandBuffer );
		}

		cameraCommandBuffer.SetGlobalTexture ( "_Albedo", BuiltinRenderTextureType.GBuffer0 );
		cameraCommandBuffer.Blit ( BuiltinRenderTextureType.CurrentActive, BuiltinRenderTextureType.CurrentActive, _IllustrationMaterial );
	}
}
