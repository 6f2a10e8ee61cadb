// Stand-in for UnityEngine.Camera and UnityEngine.Screen (Unity 5.x): perspective camera values and its view maths; nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		Forward = 1,
		DeferredLighting = 2
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed values here, while Unity's give the current window size in pixels.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public sealed class Camera : Behaviour
	{
		readonly List<KeyValuePair<CameraEvent, CommandBuffer>> _commandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float aspect { get; set; } = 16f / 9f;
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public DepthTextureMode depthTextureMode { get; set; }

		public static Camera main
		{
			get
			{
				foreach (Camera c in Host.All<Camera>())
				{
					if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}

		/// <summary>
		/// This gives main here, while Unity's is the camera that is rendering and is only set
		/// during rendering.
		/// </summary>
		public static Camera current { get { return main; } }

		public RenderingPath actualRenderingPath
		{
			// Player settings count as Forward here, while Unity's resolves them from the project
			// and the hardware.
			get { return renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath; }
		}

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			_commandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			_commandBuffers.RemoveAll(p => p.Key == evt && p.Value == buffer);
		}

		public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
		{
			List<CommandBuffer> result = new List<CommandBuffer>();
			foreach (KeyValuePair<CameraEvent, CommandBuffer> p in _commandBuffers)
			{
				if (p.Key == evt)
					result.Add(p.Value);
			}
			return result.ToArray();
		}

		float TanHalfVertical { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Ray ViewportPointToRay(Vector3 position)
		{
			float tanV = TanHalfVertical;
			Vector3 local = new Vector3((position.x * 2f - 1f) * tanV * aspect, (position.y * 2f - 1f) * tanV, 1f);
			Quaternion rot = transform.rotation;
			Vector3 origin = transform.position + rot * (local * nearClipPlane);
			return new Ray(origin, rot * local);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tanV = TanHalfVertical;
			float z = local.z;
			return new Vector3((local.x / (z * tanV * aspect) + 1f) * 0.5f, (local.y / (z * tanV) + 1f) * 0.5f, z);
		}
	}
}
