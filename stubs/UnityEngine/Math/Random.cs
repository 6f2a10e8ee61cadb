// Stand-in for UnityEngine.Random (Unity 5.x): seeded pseudo-random numbers (fixed seed, reset by InitState).
namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 12345;

		static System.Random _random = new System.Random(DefaultSeed);

		public static void InitState(int seed)
		{
			_random = new System.Random(seed);
		}

		public static float value
		{
			get { return (float)(_random.Next(0, 16777217) / 16777216.0); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
