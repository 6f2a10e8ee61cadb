/*
 * Coroutine yield that holds until the given zone has finished loading and its state machine is in
 * the requested time period.
 */
using UnityEngine;

public class MQWaitForZone : CustomYieldInstruction {
	MQZone _zone;
	MQZoneManager.TimePeriod _period;
	
	//	Constructors
	public MQWaitForZone(MQZoneManager.Zone zone, MQZoneManager.TimePeriod timeperiod) {
		_zone = MQZoneManager.instance.GetZoneComponent(zone);
		_period = timeperiod;
	}
	
	//	Properties
	public override bool keepWaiting {
		get {
			return _zone.isLoading || !(_zone.activeState == _period);
		}
	}
}
