using UnityEngine;

public class MQStateVisibility : MQUnseenStateBehaviour<VisibilityState>
{
	/// <summary>
	/// This visibility state will also set all its child transforms to the same visibility state.
	/// </summary>
	public bool _toggleChildren = true;

	// The layer that the gameObject is on, when not set to our Invisible layer.
	private int _visibleLayer;

	// The invisible layer.
	private static int _invisibleLayer = -1;

	// Tracks whether or not a visibility update is pending
	private bool _pendingVisibleUpdate = false;

	// Tracks whether or not we are visible
	private bool _currentVisible = true;
	private bool _parentVisible = true;

	protected override void OnStart()
	{
		// The layer at start is remembered as the visible layer; every refresh while visible puts
		// the object back on it.
		_visibleLayer = gameObject.layer;

		// Startup applies the state immediately, even when changes are meant to be unseen.
		SetVisibleIgnoreUnseen(activeState == VisibilityState.Visible);
	}

	// Set the visible state of the game object this is applied to.
	public void SetVisible(bool visible)
	{
		activeState = visible ? VisibilityState.Visible : VisibilityState.Invisible;
	}

	public void ResetParentVisible()
	{
		bool parentVisible = true;

		if (transform.parent != null)
		{
			// Searches from the parent upward, so the nearest ancestor with this component
			// decides; finding none counts as visible.
			MQStateVisibility vis = transform.parent.GetComponentInParent<MQStateVisibility>();

			if (vis != null)
			{
				parentVisible = vis.IsVisible();
			}
		}

		OnParentVisibilityChanged(parentVisible);
	}

	/// <summary>
	/// Test whether or not we are visible
	/// </summary>
	/// <returns>true if visible. false if invisible.</returns>
	public bool IsVisible()
	{
		// Visible only when both this object's own state and its parent's state are visible.
		return _currentVisible && _parentVisible;
	}

	/// <summary>
	/// Set this object's visible state without triggering its _changesAreUnseen state.
	/// In other words, the object will disappear and reappear immediately.
	/// </summary>
	/// <param name="visible">True for visible. False for invisible.</param>
	public void SetVisibleIgnoreUnseen(bool visible)
	{
		// The flag is restored afterwards, so only this one change bypasses the unseen rule.
		bool originalUnseen = _changesAreUnseen;
		_changesAreUnseen = false;
		SetVisible(visible);
		_changesAreUnseen = originalUnseen;
	}

	void All_Update()
	{
		// A deferred change is applied only once the object is out of camera view, so the switch
		// is not seen.
		if(_pendingVisibleUpdate && !IsObjectInCameraView())
		{
			_pendingVisibleUpdate = false;
			RefreshObjectVisibility();
		}
	}

	//---------------------------------------------------------
	// Invisible
	
	void Invisible_EnterState()
	{
		_currentVisible = false;
		RefreshObjectVisibility();
	}

	//---------------------------------------------------------
	// Visible

	void Visible_EnterState()
	{
		_currentVisible = true;
		RefreshObjectVisibility();
	}

	/// <summary>
	/// Update visibility of the current object by placing on the appropriate layer to be ignored or seen by the default camera.
	/// </summary>
	void RefreshObjectVisibility()
	{
		// Setup the invisible layer when needed
		if (_invisibleLayer == -1)
		{
			// Looked up once for all instances; if no "Invisible" layer exists the value stays -1
			// and the lookup runs again on the next refresh.
			SetupInvisibleLayer();
		}

		bool isVisible = _parentVisible && _currentVisible;
		SetObjectVisible(gameObject, isVisible, _toggleChildren, _visibleLayer, _invisibleLayer);
	}
	
	/// <summary>
	/// Update this visibility to match the parent visibility
	/// </summary>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	void OnParentVisibilityChanged(bool visible)
	{
		_parentVisible = visible;
		
		// Applied at once when changes may be seen or the object is off camera; otherwise deferred
		// to All_Update, and any earlier pending change is replaced.
		if (!_changesAreUnseen || !IsObjectInCameraView())
		{
			_pendingVisibleUpdate = false;
			RefreshObjectVisibility();
		}
		else
		{
			_pendingVisibleUpdate = true;
		}
	}
	
	/// <summary>
	/// Set the target's visibility by updating its layer and the visibility of its children.
	/// </summary>
	/// <param name="target">Target object to change the visibility of.</param>
	/// <param name="visible">If set to <c>true</c> Make the object visible.</param>
	/// <param name="recursive">If set to <c>true</c> set visibility of all child transforms to the same visibility state.</param>
	/// <param name="visibleLayer">Visible layer to put target in.</param>
	/// <param name="invisibleLayer">Invisible layer to put target in.</param>
	private static void SetObjectVisible(GameObject target, bool visible, bool recursive, int visibleLayer, int invisibleLayer)
	{
		// Hiding works by layer, so cameras that exclude the invisible layer from their culling
		// mask no longer draw the object.
		target.layer = visible ? visibleLayer : invisibleLayer;
		
		if (recursive)
		{
			// Recursion happens only with _toggleChildren; otherwise children keep their own
			// layers.
			foreach (Transform child in target.transform)
			{
				// A child with its own MQStateVisibility ends the recursion there; it combines
				// this value with its own state and may defer the change.
				MQStateVisibility visController = child.GetComponent<MQStateVisibility>();
				
				if (visController != null)
				{
					// The child game object has a Visibility State Behaviour component - notify it to change visibility.
					visController.OnParentVisibilityChanged(visible);
				}
				else
				{
					// Pass the visibility down to children without their own visibility behaviour.
					SetObjectVisible(child.gameObject, visible, recursive, visibleLayer, invisibleLayer);
				}
			}
		}
	}

	/// <summary>
	/// Setup the invisible layer index from the "Invisible" layer.
	/// </summary>
	private static void SetupInvisibleLayer()
	{
		_invisibleLayer = LayerMask.NameToLayer("Invisible");
	}
}
