using UnityEngine;

public class MQProxyBehaviourAudio : MQProxyBehaviour
{
	//MQPlayerFaint mutes it while the player faints
	public bool mute;
}
