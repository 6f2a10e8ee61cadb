/*
 * Drives two sibling state machines together. Shake turns on both the door swing and the handle
 * swing, and NoShake turns both off. Each call is guarded, so a missing component is skipped.
 */
using UnityEngine;

[RequireComponent(typeof(MQStateDoorSwing))]
[RequireComponent(typeof(MQStateDoorHandleSwing))]
public class MQStateDoorShake : TTStateMachineBehaviour<DoorShakeState>
{
    MQStateDoorSwing _stateDoorSwing;
    MQStateDoorHandleSwing _stateDoorHandle;
    protected override void OnStart()
    {
        _stateDoorSwing = GetComponent<MQStateDoorSwing>();
        _stateDoorHandle = GetComponent<MQStateDoorHandleSwing>();
    }

    void NoShake_EnterState()
    {
        if ( _stateDoorSwing ) _stateDoorSwing.activeState = DoorSwingState.NoSwing;
        if ( _stateDoorHandle ) _stateDoorHandle.activeState = DoorHandleSwingState.Off;
    }

    void Shake_EnterState()
    {
        if ( _stateDoorSwing ) _stateDoorSwing.activeState = DoorSwingState.Swing;
        if ( _stateDoorHandle ) _stateDoorHandle.activeState = DoorHandleSwingState.On;
    }

    void All_Update()
    {
    }
}
