/*
 * Blur proximity effect, all behaviour inherited from MQProxyBehaviour.
 */
using UnityEngine;

public class MQProxyBehaviourBlur : MQProxyBehaviour
{
}
