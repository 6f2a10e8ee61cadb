/*
 * Adds one extra material slot to the renderer while it is hovered and puts the saved array back
 * when it is not. The saved array is non-null only while the extra slot is in place, and it is the
 * single record of which side the renderer is on.
 */
using UnityEngine;

// On a renderer of an interactive object (added by its MQHoverableBehaviour): while enabled and the
// object is hovered, the renderer also draws the player's hover material.
public class MQHighLight : MonoBehaviour
{
	private Renderer _renderer;
	private MQHoverableBehaviour _hover;
	private Material[] _originalMaterials;

	void Start()
	{
		_renderer = GetComponent<Renderer>();
		_hover = GetComponentInParent<MQHoverableBehaviour>();

		if (_hover != null)
		{
			// Each hover state change runs the check again.
			_hover.RegisterAllObserver(HoverDelegate, true);
		}

		UpdateHighLight(true);
	}

	void OnEnable()
	{
		UpdateHighLight(true);
	}

	void OnDisable()
	{
		// Passing false puts the original materials back, whatever enabled reads at this point.
		UpdateHighLight(false);
	}

	protected void HoverDelegate(HoverState state)
	{
		UpdateHighLight(true);
	}

	void UpdateHighLight(bool allowed)
	{
		MQPlayer player = MQPlayer.instance;
		bool show = allowed && enabled && _renderer != null && _hover != null && _hover.activeState == HoverState.Hovering
			&& player != null && player._enableHoverMaterial && player._hoverMaterial != null;

		// Because the array is saved first, repeated calls while hovered never append a second
		// hover slot.
		if (show && _originalMaterials == null)
		{
			_originalMaterials = _renderer.materials;

			Material[] materials = new Material[_originalMaterials.Length + 1];
			_originalMaterials.CopyTo(materials, 0);
			materials[_originalMaterials.Length] = player._hoverMaterial;
			_renderer.materials = materials;
		}
		else if (!show && _originalMaterials != null)
		{
			if (_renderer != null)
			{
				_renderer.materials = _originalMaterials;
			}
			_originalMaterials = null;
		}
	}
}
