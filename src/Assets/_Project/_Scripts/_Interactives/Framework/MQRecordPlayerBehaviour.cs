/*
 * Holds the record player's on/off state and turntable speed. Setting playerOn true applies the
 * speed chosen by the child speed selector and plays the vinyl under the turntable. Setting it
 * false zeroes the speed and stops that vinyl. Stutter starts a loop that makes the current vinyl
 * skip about every 1.75 s for as long as the player is on.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MQRecordPlayerBehaviour : MonoBehaviour {
    #region Members
    private MQRecordPlayerSpeedBehaviour _speed;
    private MQRecordPlayerTurntableBehaviour _turnTable;
    private MQVinylBehaviour _currVinyl;
    private float _playbackPerc;
    private float _playbackProgress;
    private bool _playerOn;
    private bool _playbackEnded;
    private Dictionary<PlaybackSpeed, float> _speedSetting;
    #endregion

    #region Properties
    public bool playbackStarted {
        get { return true; }
    }
    public bool playbackEnded {
        get { return _playbackEnded; }
    }
    public float playbackProgress {
        get { return _playbackProgress; }
        set { _playbackProgress = value;
        }
    }
    public float playbackPerc {
        get { return _playbackPerc; }
    }
    public bool playerOn {
        get { return _playerOn; }
        // Setting true needs a vinyl under the turntable. Setting false uses the vinyl stored by
        // an earlier true.
        set {
            _playerOn = value;

            if (_playerOn) {
                updateSpeed(_speed.speed);
                _currVinyl = _turnTable.transform.GetComponentInChildren<MQVinylBehaviour>();
                _currVinyl.Play();
            }
            else {
                updateSpeed(PlaybackSpeed.Zero);
                _currVinyl.Stop();
                _currVinyl = null;
            }
        }
    }
    #endregion

    void Start () {
        _speed = gameObject.GetComponentInChildren<MQRecordPlayerSpeedBehaviour>();
        _turnTable = gameObject.GetComponentInChildren<MQRecordPlayerTurntableBehaviour>();

        /*set starting data...*/
        _speedSetting = new Dictionary<PlaybackSpeed, float>();
        _speedSetting[PlaybackSpeed.Zero] = 0.0f;
        // The stored value is rpm times 2π, so ThirtyThree is 33.33 × 2π ≈ 209.4 and FortyFive ≈
        // 282.7.
        _speedSetting[PlaybackSpeed.ThirtyThree] = 33.33f * 2 * Mathf.PI;
        _speedSetting[PlaybackSpeed.FortyFive] = 45.0f * 2 * Mathf.PI;
        _speedSetting[PlaybackSpeed.SeventyEight] = 78.0f * 2 * Mathf.PI;
        // The turntable starts still until playerOn is set.
        updateSpeed(PlaybackSpeed.Zero);
        
    }

    #region Private helpers
    public void Stutter()
    {
        StartCoroutine(StutterVinyl());
    }
    private IEnumerator StutterVinyl()
    {
        //the length of a vinyl playback is about 1.75s
        float loopTime = UnityEngine.Random.Range(1.73f, 1.77f);
        yield return new WaitForSeconds(loopTime);
        // The loop ends when the player is switched off or the vinyl reference becomes null or is
        // destroyed.
        while (playerOn && _currVinyl)
        {
            _currVinyl.Stutter((int)(loopTime * 1000.0f));
            loopTime = UnityEngine.Random.Range(1.73f, 1.77f);
            yield return new WaitForSeconds(loopTime);
        }
    }
    public void updateSpeed(PlaybackSpeed speed) {
        _turnTable.rpm = _speedSetting[speed];
        _turnTable.triggerSpeedUpdate();
    }
    #endregion
}
