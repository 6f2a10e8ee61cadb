using UnityEngine;

public class MQStateTriggerZone : MQStateTrigger
{
    public MQZoneManager.Zone               _zone;

    protected override void Start()
    {
        base.Start();
        
        MQGameManager.RegisterObserver(MQGameManager.Event.Loaded, GameLoaded);

        MQZoneManager.RegisterAllObserver(PlayerEnteredZone);
    }
    
    protected void OnEnable()
    {
        base.OnEnable();
    }
    
    protected void OnDisable()
    {
        base.OnDisable();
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
