/*
 * Tunnel vision proximity effect, all behaviour inherited from MQProxyBehaviour.
 */
using UnityEngine;

public class MQProxyBehaviourTunnel : MQProxyBehaviour
{
}
