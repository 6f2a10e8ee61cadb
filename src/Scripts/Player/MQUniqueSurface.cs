using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	Unique surface the player can move over, separately from their current house
//	
//	___structure___
//	Basic Unity Script
//	
//------------------------------------------------------------------------------

public class MQUniqueSurface : MonoBehaviour
{
    public MQFootsteps.FloorSurface _surface;
    private MQZoneManager _zoneManager;
    private MQFootsteps _footsteps;

    // Use this for initialization
    void Start()
    {
        _footsteps = MQPlayer.instance.GetComponentInChildren<MQFootsteps>();
        _zoneManager = MQZoneManager.instance;
    }

    void OnTriggerEnter(Collider col)
    {
        // Only objects tagged Player change the surface.
        if (col.gameObject.CompareTag("Player"))
        {
            _footsteps.ChangeSurface(_surface);
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("Player"))
        {
            // Leaving always reverts to the current zone's common surface, even if the player is
            // still inside another unique surface.
            MQFootsteps.FloorSurface surf = _zoneManager.GetZoneComponent(_zoneManager.currentZone)._commonSurface;
            _footsteps.ChangeSurface(surf);
        }
    }
}
