/*
 * Holds a LockCheckedState with no behaviour of its own.
 */
using UnityEngine;

public class MQStateLockChecked : MQUnseenStateBehaviour<LockCheckedState>
{
}
