/*
 * Tests whether a target can be seen from this object by casting rays toward nine points on the
 * target's bounds: its eight corners and its centre. CanSee caches the target and its points and
 * rebuilds them through setTarget and generateCornerPoints when the target changes or moves. Awake
 * must run first to build the raycast mask and the point list.
 */
using UnityEngine;

using System.Collections.Generic;

public class MQLineOfSight : MonoBehaviour {

    /// <summary>
    /// Layers the rays may hit; Awake sets it to every layer except the ones it lists.
    /// </summary>
    private LayerMask _mask;

	private GameObject _target;
	private Vector3 _targetPos;

	/// <summary>
	/// Read only in Awake, so it must be set before the component wakes, for example from the
	/// inspector.
	/// </summary>
	public bool _isPlayer;

    private List<Vector3> _points;

    void Awake() {
        _points = new List<Vector3>();

        _mask = new LayerMask();
		int lm = 1 << (LayerMask.NameToLayer("UI"));
		// NameToLayer gives -1 for an unknown layer name, which & 31 maps to bit 31.
		lm |= 1 << (LayerMask.NameToLayer("Player Reach") & 31);
		lm |= 1 << (LayerMask.NameToLayer("Trigger Collider") & 31);
        lm |= 1 << (LayerMask.NameToLayer("Invisible") & 31);

		// If it's the player, blank out it's camera
		if(_isPlayer) {
			lm |= 1 << (LayerMask.NameToLayer("Player") & 31);
		}


        // Flip the mask
        _mask.value = ~lm;
    }

    public bool CanSee(GameObject obj, bool includeChildBounds = true) {
		
		bool noRenderer = false;
		bool noCollider = false;

		//! Validate target before continuing
		//--------------------------------------------
		if(obj) {
			Renderer r = obj.GetComponent<Renderer>();
			// A renderer counts only if it is present, enabled and has non-zero bounds, and the
			// collider below gets the same test. With neither, the object cannot be sampled and
			// the call returns false.
			if(!r || (r && (!r.enabled || obj.transform.GetRenderBounds(includeChildBounds).size == Vector3.zero))) {
				noRenderer = true;
			}
			
			Collider col = obj.GetComponent<Collider>();
			if(!col || (col && (!col.enabled || obj.transform.GetColliderBounds(includeChildBounds).size == Vector3.zero))) {
				noCollider = true;
			}

			if(noCollider && noRenderer) {
				Debug.Log("No way to see component.");
				return false;
			}
		}
		//--------------------------------------------

        if(obj != _target || (_target == obj && _target.transform.position != _targetPos)) {
			// Render bounds are preferred, and collider bounds are used only when the renderer
			// failed the check above.
			setTarget(obj, !noRenderer, includeChildBounds);
        }

        // is all points visible 
        if (_points.Count > 0) {
            // Takes every transform in the target's hierarchy, so a ray stopped by a child still
            // counts as seeing the target.
            Transform[] trnsfms=_target.transform.GetComponentsInChildren<Transform>();
            Ray r=new Ray();

            // Retrieve this viewers transform center of the render bounds if they have a mesh renderer.. otherwise basic to center.
            Vector3 rayOrigin=base.transform.GetRenderBounds(includeChildBounds).center;
			// A zero centre is taken to mean there are no bounds, so this falls back to the
			// collider centre and then to the transform position.
			if(rayOrigin == Vector3.zero) {
				rayOrigin = base.transform.GetColliderBounds(includeChildBounds).center;
				if(rayOrigin == Vector3.zero) {
					rayOrigin = base.transform.position;
				}
			}
            bool test=false;
            for (int i=0; i<_points.Count; i++) {
                r = new Ray(rayOrigin, _points[i] - rayOrigin);
                Debug.DrawLine(rayOrigin, _points[i], Color.white, Time.deltaTime);
                RaycastHit rh = new RaycastHit();
                // Each ray reaches one unit past its point so that a hit on the far face still
                // registers. The result is true as soon as any of the nine rays first strikes the
                // target hierarchy, and false when every ray hits something else or nothing.
                if(Physics.Raycast(r, out rh, (_points[i] - rayOrigin).magnitude+1.0f, _mask)) {
                    Debug.DrawLine(rayOrigin, rh.point, Color.blue, Time.deltaTime);
                    foreach (Transform trans in trnsfms) {
                        if (rh.transform == trans) {
                            Debug.DrawLine(r.origin, rh.point, Color.green, 0.1f);
                            test=true;
                        }
                    }
                }
            }
            return test;
        }
        
        return false;
    }

    void setTarget (GameObject g,bool useRenderBounds,bool useChildObjects) {
        _target=g;

		_targetPos = useRenderBounds ? _target.transform.GetRenderBounds(useChildObjects).center 
			: _target.transform.GetColliderBounds(useChildObjects).center;

        generateCornerPoints (useRenderBounds, useChildObjects);
    }

    void generateCornerPoints (bool useRenderBounds,bool useChildObjects) {
        const int cPointCount=8;
        _points.Clear();

		Bounds bounds = useRenderBounds ? _target.transform.GetRenderBounds(useChildObjects) 
			: _target.transform.GetColliderBounds(useChildObjects);

        for(int i=0;i<cPointCount;i++) {
            // The bits of i pick the sign on each axis: bit 0 for x, bit 1 for y and bit 2 for z.
            // For example, i=5 (binary 101) gives centre + (+ex, -ey, +ez).
            _points.Add(new Vector3(
                bounds.center.x + ((i & 1) == 1 ? bounds.extents.x :-bounds.extents.x),
                bounds.center.y + ((i & 2) == 2 ? bounds.extents.y : -bounds.extents.y),
                bounds.center.z + ((i & 4) == 4 ? bounds.extents.z : -bounds.extents.z)
            ));
        }
        // The centre is added as the ninth sample point.
        _points.Add(bounds.center);
    }
}
