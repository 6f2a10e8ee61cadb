// Stand-in for UnityEngine.Rendering: command buffers record nothing (nothing is drawn).
namespace UnityEngine.Rendering
{
	public enum CameraEvent
	{
		AfterLighting = 7,
		AfterEverything = 20
	}

	public enum BuiltinRenderTextureType
	{
		CurrentActive = 1,
		GBuffer0 = 10
	}

	public struct RenderTargetIdentifier
	{
		readonly BuiltinRenderTextureType _type;

		public RenderTargetIdentifier(BuiltinRenderTextureType type) { _type = type; }

		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
	}

	/// <summary>
	/// These methods record nothing here, while Unity's CommandBuffer queues each command.
	/// </summary>
	public class CommandBuffer
	{
		public string name { get; set; }

		public void Clear() { }
		public void SetGlobalTexture(string name, RenderTargetIdentifier value) { }
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) { }
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) { }
	}
}
