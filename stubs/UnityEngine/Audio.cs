// Stand-in for UnityEngine.Audio: the mixer group a script may hold (Unity's own audio is not used; sound goes through FMOD).
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
