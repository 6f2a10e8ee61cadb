/*
 * Fires the state change when MQZoneManager reports the player entering _zone. Start subscribes to
 * the manager's static observer list and to the Loaded event, whose handler does nothing.
 * _zoneManager only marks that Start has run, so the first OnEnable, which comes before Start,
 * does not subscribe a second time.
 */
using UnityEngine;

public class MQStateTriggerZone : MQStateTrigger
{
    public MQZoneManager.Zone               _zone;

    private MQZoneManager                   _zoneManager;

    protected override void Start()
    {
        base.Start();
        
        MQGameManager.RegisterObserver(MQGameManager.Event.Loaded, GameLoaded);

        _zoneManager = MQZoneManager.instance;
        MQZoneManager.RegisterAllObserver(PlayerEnteredZone);
    }
    
    protected void OnEnable()
    {
        base.OnEnable();

        if(_zoneManager != null)
        {
            MQZoneManager.RegisterAllObserver(PlayerEnteredZone);
        }
    }
    
    protected void OnDisable()
    {
        base.OnDisable();

        if(_zoneManager != null)
        {
            MQZoneManager.RemoveAllObserver(PlayerEnteredZone);
        }
    }

    void GameLoaded(MQGameManager.Event ev)
    {
    }
    
    public void PlayerEnteredZone(MQZoneManager.Zone zone)
    {
        if(_zone == zone)
        {
            TriggerStateChange();
        }
    }

} // MQStateTriggerZone
