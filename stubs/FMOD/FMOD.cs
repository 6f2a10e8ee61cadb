// Stand-in for FMOD's low-level C# API (FMOD 1.x, namespace FMOD): the result code, vector and 3D attribute types.
namespace FMOD
{
	public enum RESULT
	{
		OK,
	}

	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR forward;
		public VECTOR up;
	}
}
