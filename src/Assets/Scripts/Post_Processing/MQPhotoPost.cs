using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	The photo blend image effect under the player, shown while a zone changes
//	to _timePeriod (MQZone enables it and waits on _duration).
//	With _disableAutomatically it turns itself off _duration seconds after
//	being enabled; otherwise whoever enabled it turns it off.
//------------------------------------------------------------------------------

public class MQPhotoPost : MonoBehaviour
{
	public bool _disableAutomatically = true;
	public MQZoneManager.TimePeriod _timePeriod;
	public float _duration = 2f;

	float _time;

	void OnEnable()
	{
		_time = 0f;
	}

	void Update()
	{
		_time += Time.deltaTime;

		if (_disableAutomatically && _time >= _duration)
		{
			enabled = false;
		}
	}
}
