/*
 * State behaviour for TriggeredState, inheriting everything from MQUnseenStateBehaviour.
 */
using UnityEngine;

public class MQStateTriggered : MQUnseenStateBehaviour<TriggeredState>
{
}
