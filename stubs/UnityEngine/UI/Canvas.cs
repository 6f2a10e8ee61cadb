// Stand-in for UnityEngine.Canvas: the root of a UI; nothing is drawn, so it is only a component to switch on and off.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}
}
