/*
 * Switches a renderer's materials between a modern array and a past-period array, with Init using
 * the past set when no modern materials are given.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MQZoneStructureMaterials : MonoBehaviour {
	public Material[] _materials1958;
	public Material[] _materialsModern;
	
	// Internal references
	Renderer _renderer;
	bool _isModern;
	
	//	Properties
	public bool isModern {
		get {
			return _isModern;
		}
	}

	// Setup
	private void Start() {
		Init();
	}

	public void Init() {
		_renderer = GetComponent<Renderer>();
		if(_materialsModern.Length == 0) {
			// Older worlds might not have enough modern materials
			_materialsModern = _materials1958;
		}
	}

	// Swap materials
	public void Swap() {
		// Toggles between the two sets; the flag starts false, so the first call picks the modern
		// set.
		Swap(!_isModern);
	}
	
	public void Swap(bool modern) {
		if(!enabled) {
			return;
		}
		_renderer.materials = modern ? _materialsModern : _materials1958;
		_isModern = modern;
	}
}
