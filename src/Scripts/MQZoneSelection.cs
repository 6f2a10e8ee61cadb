/*
 * Serializable per-zone on/off map stored as two parallel lists that must stay index-aligned;
 * unknown zones read as unselected and are appended when first set.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MQZoneSelection {
	[SerializeField] private List<MQZoneManager.Zone> _zones = new List<MQZoneManager.Zone>();
	[SerializeField] private List<bool> _zoneSelected = new List<bool>();
	
	public bool IsZoneSelected(MQZoneManager.Zone zone) {
		int index = _zones.IndexOf(zone);
		if(index != -1) {
			return _zoneSelected[index];
		}
		return false;
	}
	
	public void SetZoneSelected(MQZoneManager.Zone zone, bool selected) {
		int index = _zones.IndexOf(zone);
		if(index != -1) {
			_zoneSelected[index] = selected;
		} else {
			_zones.Add(zone);
			_zoneSelected.Add(selected);
		}
	}
}
