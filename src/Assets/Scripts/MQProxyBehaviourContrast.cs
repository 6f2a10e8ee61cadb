/*
 * Contrast proximity effect, all behaviour inherited from MQProxyBehaviour.
 */
using UnityEngine;

public class MQProxyBehaviourContrast : MQProxyBehaviour
{
}
