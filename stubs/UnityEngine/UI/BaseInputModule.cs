// Stand-in for UnityEngine.EventSystems.BaseInputModule: the base of an input module beside an EventSystem.
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
	}
}
