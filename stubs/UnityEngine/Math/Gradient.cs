// Stand-in for UnityEngine.Gradient (Unity 5.x): colour and alpha keys, evaluated linearly.
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[System.Serializable]
	public class Gradient
	{
		GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])_colorKeys.Clone(); }
			set { _colorKeys = Sorted(value); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])_alphaKeys.Clone(); }
			set { _alphaKeys = Sorted(value); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = EvaluateColor(time);
			c.a = EvaluateAlpha(time);
			return c;
		}

		Color EvaluateColor(float time)
		{
			if (_colorKeys.Length == 0)
				return Color.white;
			if (time <= _colorKeys[0].time)
				return _colorKeys[0].color;
			for (int i = 1; i < _colorKeys.Length; i++)
			{
				if (time <= _colorKeys[i].time)
				{
					GradientColorKey a = _colorKeys[i - 1];
					GradientColorKey b = _colorKeys[i];
					return Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
				}
			}
			return _colorKeys[_colorKeys.Length - 1].color;
		}

		float EvaluateAlpha(float time)
		{
			if (_alphaKeys.Length == 0)
				return 1f;
			if (time <= _alphaKeys[0].time)
				return _alphaKeys[0].alpha;
			for (int i = 1; i < _alphaKeys.Length; i++)
			{
				if (time <= _alphaKeys[i].time)
				{
					GradientAlphaKey a = _alphaKeys[i - 1];
					GradientAlphaKey b = _alphaKeys[i];
					return Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
				}
			}
			return _alphaKeys[_alphaKeys.Length - 1].alpha;
		}

		static GradientColorKey[] Sorted(GradientColorKey[] keys)
		{
			GradientColorKey[] copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
			System.Array.Sort(copy, (p, q) => p.time.CompareTo(q.time));
			return copy;
		}

		static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
		{
			GradientAlphaKey[] copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
			System.Array.Sort(copy, (p, q) => p.time.CompareTo(q.time));
			return copy;
		}
	}
}
