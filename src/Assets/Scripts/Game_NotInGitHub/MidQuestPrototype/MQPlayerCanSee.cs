/*
 * A state behaviour over MQPlayerCanSeeState with no logic of its own.
 */
using UnityEngine;

public class MQPlayerCanSee : TTStateMachineBehaviour<MQPlayerCanSeeState>
{

}
