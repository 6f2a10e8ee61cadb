/*
 * Trigger volume that reports the player entering and leaving to MQDoorZoneManager under its _zone
 * id. Only the player's collider, cached in Start, is matched, so other objects passing through
 * are ignored. It can also test whether an object's position lies inside any collider on the same
 * GameObject.
 */
using System;
using UnityEngine;

public class MQDoorZone : MonoBehaviour
{

    public MQDoorZoneManager.DoorZone _zone;
    private Collider _playerCollider;
    /// <summary>
    /// Filled in the inspector; this script does not read it.
    /// </summary>
    public MQDoorZoneManager.DoorZone[] _adjacentZones = new MQDoorZoneManager.DoorZone[0] { };

    // Use this for initialization
    private void Start()
    {
        _playerCollider = MQPlayer.instance.gameObject.GetComponent<Collider>();
        MQGameManager.RegisterObserver(MQGameManager.Event.HouseLoaded, OnGameLoaded);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == _playerCollider)
        {
            MQDoorZoneManager.instance.PlayerEnteredZone(_zone);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == _playerCollider)
        {
            MQDoorZoneManager.instance.PlayerExitedZone(_zone);
        }
    }

    private void OnGameLoaded(MQGameManager.Event ev)
    {
    }

    /// <summary>
    /// Tests only obj's pivot position against each collider's axis-aligned world bounds, so the
    /// corners of a rotated or non-box collider's box also count as inside.
    /// </summary>
    public bool GameObjectInsideZone(GameObject obj)
    {
        //Find out if any bounds contain the point
        Collider[] _colliders = GetComponents<Collider>();
        Vector3 pos = obj.transform.position;
        foreach (Collider c in _colliders)
        {
            if (c.bounds.Contains(pos))
            {
                return true;
            }
        }

        return false;
    }
}
