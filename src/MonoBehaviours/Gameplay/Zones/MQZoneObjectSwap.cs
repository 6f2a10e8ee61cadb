using UnityEngine;

public class MQZoneObjectSwap : MonoBehaviour {
	public GameObject[] _objects;
	private bool _isModern;

	//	Properties
	public bool isModern {
		get {
			return _isModern;
		}
	}


	//	Instance methods
	void Start() {
		// With _objects null, Swap does nothing for this object.
		if(gameObject.name == "House - 3F Darkroom") {
			// Don't need swapper for this
			_objects = null;
		} else {
			Init();
		}
	}
	
	public void Init() {
		// A non-empty array set in the inspector is kept as it is.
		if(_objects != null && _objects.Length > 0) {
			return;
		}
		// The slots are fixed: 0 and 1 are the modern set, 2 and 3 the 1958 set. The first child
		// with a matching exact name fills each slot.
		_objects = new GameObject[4];
		foreach(Transform child in transform) {
			if(_objects[0] == null && child.name.CompareTo("Objects15") == 0) {
				_objects[0] = child.gameObject;	// Modern objects
			} else if(_objects[1] == null && child.name.CompareTo("Lights15") == 0) {
				_objects[1] = child.gameObject;	// Modern lights and light parents
			} else if(_objects[2] == null && child.name.CompareTo("Objects58") == 0) {
				_objects[2] = child.gameObject;	// 1950s objects
			} else if(_objects[3] == null && child.name.CompareTo("Lights58") == 0) {
				_objects[3] = child.gameObject;	// 1950s lights
			}
		}
	}
	
	public void Swap() {
		Swap(!_isModern);
	}
	
	public void Swap(bool modern) {
		// While disabled, nothing is toggled and isModern is left unchanged.
		if(!enabled || _objects == null) {
			return;
		}
		if(_objects != null && _objects.Length >= 4) {
			// Turn on modern objects
			_objects[0].SetActive(modern); // Modern objects
			_objects[1].SetActive(modern); // Modern lights
			
			// Turn on 1950s objects
			_objects[2].SetActive(!modern); // 1950s objects
			_objects[3].SetActive(!modern); // 1950s lights
		}
		_isModern = modern;
	}
}
