/*
 * Drives a record player through scripted states by simulating player interactions. RecordOn opens
 * the lid and drops the arm. RecordStutter makes the record skip, but only once playing has been
 * marked one second after RecordOn. RecordOff cancels any pending start and lifts the arm if the
 * player is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[TTKeepEnabledWhenInvisible]
public class MQRecordPlayerMaster : TTStateMachineBehaviour<RecordPlayerMasterState>
{
    #region Members
    public MQInteractTransformAction _lid;
    public MQRecordPlayerArmBehaviour _arm;
    public MQRecordPlayerBehaviour _recordPlayer;
	public MQVinylBehaviour _vinyl;
    private bool _isPlaying;
    /// <summary>
    /// One WaitForSeconds is built once and reused by every delayed start.
    /// </summary>
    private WaitForSeconds _waiter = new WaitForSeconds(1);
    #endregion
    #region States
    void RecordOn_EnterState()
    {
        _lid.Interact(null);
        _arm.Interact(null);

        this._vinyl = GetComponentInChildren<MQVinylBehaviour>();
        //without the wait it flip flops between states
        StartCoroutine(DelayedStart());
    }
    private IEnumerator DelayedStart()
    {
        yield return _waiter;
        _isPlaying = true;
    }

    void RecordStutter_EnterState()
    {

        // A stutter requested within the first second after RecordOn drops back to RecordOff.
        if( !_isPlaying ) {
            this.activeState = RecordPlayerMasterState.RecordOff;
            return;
        }
        _recordPlayer.Stutter();
    }

    void RecordOff_EnterState()
    {
        _isPlaying = false;
        // Cancels a pending DelayedStart, so _isPlaying cannot be set after the player has been
        // turned off.
        StopAllCoroutines();
        if (_recordPlayer.playerOn)
        {
            _arm.Interact(null);
        }
    }
    #endregion
}
