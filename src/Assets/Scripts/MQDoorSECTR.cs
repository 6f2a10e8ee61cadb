/*
 * Keeps a SECTR_Portal open or closed to match the door state machines listed in _doors. Start
 * checks the portal and both zones, subscribes to HouseLoaded and to every door's state changes,
 * and records whether any door is already not Closed. A door event that is not Closed clears the
 * portal flags at once, while a Closed event rescans all doors through CheckDoorsAndUpdatePortal.
 * When the house loads, the portal's front and back sectors are taken from the zone manager and
 * the flags are set from the cached open state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SECTR_Portal))]
public class MQDoorSECTR : MonoBehaviour {

    private MQZoneManager _zoneManager;

    public MQZoneManager.Zone _zoneFront;
    public MQZoneManager.Zone _zoneBack;

    /// <summary>
    /// Cached result of the last scan or door event; OnHouseLoaded reads it to choose the initial
    /// flags.
    /// </summary>
    private bool _hasOpenDoor;
    private SECTR_Portal _portal;

    /// <summary>
    /// An empty list makes Start treat the portal as permanently open.
    /// </summary>
    public List<MQStateDoor> _doors = new List<MQStateDoor>();


    // Use this for initialization
    void Start () {
        _portal = GetComponent<SECTR_Portal>();

        // No portal Bad
        if (_portal == null)
        {
            Debug.LogError("MQDoorSECTR has no SECTR_Portal script attached to object " + name + ". Disabling scripts.");

            enabled = false;
            return;
        }

        // No zones assigned. Bad
        if (_zoneFront == MQZoneManager.Zone.Unknown || _zoneBack == MQZoneManager.Zone.Unknown)
        {
            // Both zones are needed to assign the portal's sectors in OnHouseLoaded, so an Unknown
            // zone disables this script and the portal itself.
            Debug.LogError("MQDoorSECTR has no front or back zone selected for object " + name + ". Disabling scripts.");

            enabled = false;
            _portal.enabled = false;
            return;
        }
        
        _zoneManager = MQZoneManager.instance;

        // attached a callback for when the house is loaded
        MQGameManager.RegisterObserver(MQGameManager.Event.HouseLoaded, OnHouseLoaded);

        // Flags are cleared here, so the portal stays open until HouseLoaded applies _hasOpenDoor.
        _portal.Flags = 0;

        // no doors, all open
        if (_doors.Count > 0)
        {
            _hasOpenDoor = false;
            for (int i = 0; i < _doors.Count; ++i)
            {
                // register to doors
                _doors[i].RegisterAllObserver(OnStateDoorChanged, true);

                // check if one is already open...
                if (!_hasOpenDoor && _doors[i].activeState != DoorState.Closed)
                {
                    _hasOpenDoor = true;
                }
            }
        }
        else
        {
            _portal.Flags = 0;
            _hasOpenDoor = true;
        }
	}

    public void ForcePortalState(SECTR_Portal.PortalFlags portalFlag)
    {
        // Sets the flags directly; the next door event or HouseLoaded overwrites them.
        _portal.Flags = portalFlag;
    }

    public void CheckDoorsAndUpdatePortal()
    {
        // Returns as soon as one door is not Closed. An empty list falls straight through to
        // Closed.
        for (int i = 0; i < _doors.Count; ++i)
        {
            // check if one is already open...
            if (_doors[i].activeState != DoorState.Closed)
            {
                _hasOpenDoor = true;
                _portal.Flags = 0;
                return;
            }
        }

        // they're all closed? Disables portal
        _hasOpenDoor = false;
        _portal.Flags = SECTR_Portal.PortalFlags.Closed;
    }

    private void OnStateDoorChanged(DoorState doorState)
    {
        // something opened
        if (doorState != DoorState.Closed)
        {
            _hasOpenDoor = true;
            _portal.Flags = 0;
            return;
        }
        
        // One door closing does not mean all are closed, so every door is rescanned.
        CheckDoorsAndUpdatePortal();
    }

    private void OnHouseLoaded(MQGameManager.Event eventType)
    {
        // The sectors come from the zone manager's components when HouseLoaded fires, not when
        // Start runs.
        _portal.FrontSector = _zoneManager.GetZoneComponent(_zoneFront).sector;
        _portal.BackSector = _zoneManager.GetZoneComponent(_zoneBack).sector;

        Shader.WarmupAllShaders();

        // defaults to closed.
        _portal.Flags = _hasOpenDoor ? 0 : SECTR_Portal.PortalFlags.Closed;
    }
}
