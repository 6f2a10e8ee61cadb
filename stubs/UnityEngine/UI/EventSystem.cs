// Stand-in for UnityEngine.EventSystems.EventSystem: holds the UI selection (the InControlInputModule stand-in moves it and submits it).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> sEnabled = new List<EventSystem>();

		GameObject _currentSelected;

		// the last one enabled that is still enabled
		public static EventSystem current
		{
			get
			{
				sEnabled.RemoveAll(e => e == null);
				return sEnabled.Count > 0 ? sEnabled[sEnabled.Count - 1] : null;
			}
		}

		public GameObject firstSelectedGameObject { get; set; }
		public GameObject currentSelectedGameObject { get { return _currentSelected; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			_currentSelected = selected;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			sEnabled.Remove(this);
			sEnabled.Add(this);
		}

		protected override void OnDisable()
		{
			sEnabled.Remove(this);
			base.OnDisable();
		}
	}
}
