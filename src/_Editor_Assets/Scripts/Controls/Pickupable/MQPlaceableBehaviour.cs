/*
 * Settings read from a dropped object by MQPickupableBehaviour.DropOrPlace, which uses the target
 * rotation and landing offset when their flags are set.
 */
using UnityEngine;

public class MQPlaceableBehaviour : MonoBehaviour {

    public bool _localRotation = true;
    public bool _setRotation = false;
    public bool _setRotationY = false;
    public Vector3 _targetRotation = new Vector3( 0.0f, 0.0f, 0.0f );

    public bool _setOffset = false;
    public Vector3 _targetOffset = new Vector3( 0.0f, 0.0f, 0.0f );

    public GameObject[] _acceptableObjects;
}
