/*
 * Moves a record player's arm between its rest and the record through a multi-point rotate action,
 * and switches the parent MQRecordPlayerBehaviour on once the arm lands. Interacting while the
 * player is on switches it off and sends the arm back. Interacting while it is off searches for a
 * child vinyl and moves the arm only if one is found. While the player is on and the arm is on the
 * vinyl, Update slowly turns the arm about its up axis.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MQRecordPlayerArmBehaviour : MQInteractableBehaviour {
    #region Members
    private Dictionary<VinylSize, VinylAngle> _startingAngle;
    private bool _checkedForVinyl = false;
    private MQRecordPlayerBehaviour _player;
    private MQVinylBehaviour _vinyl;
    private bool _isOnVinyl = false;
    #endregion

    #region Properties
    public bool isOnVinyl
    {
        set
        {
            _isOnVinyl = value;
        }
        get
        {
            return _isOnVinyl;
        }
    }
    #endregion

    #region MQInteractableBehaviour overrides
    protected override void OnInteract()
    {
        // The search runs when the player is off or no vinyl has been found yet. Otherwise the
        // player is switched off, and _checkedForVinyl stays true so the arm's return trip below
        // still runs.
        if( !_player.playerOn || !_checkedForVinyl )
        {
            _vinyl = _player.GetComponentInChildren<MQVinylBehaviour>();
            _checkedForVinyl = false;
            if( _vinyl )
            {
                _checkedForVinyl = true;
            }
        }
        else
        {
            _player.playerOn = false;
        }

        if (_checkedForVinyl)
        {
            StartCoroutine(queueActions());
        }
    }
    protected override void Start()
    {
        base.Start();
        _player = GetComponentInParent<MQRecordPlayerBehaviour>();

        _startingAngle = new Dictionary<VinylSize, VinylAngle>();
        //error in their model, need to verify this manually
        //this is all kind of arbitrary to make it look good, could/should be tweaked
        _startingAngle[VinylSize.SevenInch] = new VinylAngle(20, 10); //very close to perfect
        _startingAngle[VinylSize.TenInch] = new VinylAngle(13, 17); //fairly close
        _startingAngle[VinylSize.TwelveInch] = new VinylAngle(10.0f, 20.0f); //very close to perfect
    }
    public void Update()
    {
        if( _player.playerOn)
        {
            if (!_checkedForVinyl)
            {
                _vinyl = _player.GetComponentInChildren<MQVinylBehaviour>();
                
                if( _vinyl  )
                {
                    _checkedForVinyl = true;
                }
                
                else if (_isOnVinyl)
                {
                StartCoroutine(queueActions());
                }
            }
            if( _isOnVinyl == true )
            {
                // Turns the arm by playbackPerc degrees per second while the record plays.
                transform.RotateAround(transform.position, transform.up, Time.deltaTime * _player.playbackPerc);
            }
        }

    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Runs each step of the multi-point action in order and waits for each one to stop. The arm's
    /// position flag toggles. If the arm started on the vinyl, the flag is cleared before the move
    /// and the player is left alone. If it started off, the flag is set and the player switched on
    /// only after the arm arrives.
    /// </summary>
    public IEnumerator queueActions()
    {
        var action = GetComponent<MQTransformActionMultiPointRotate>();

        bool changed = false;

        if (isOnVinyl)
        {
            isOnVinyl = false;
            changed = true;
        }

        for (int i = 0; i < action._steps.Length ; i++)
        {
            action.StartAction();
            while (!action.ActionStopped())
            {
                yield return MQGameManager.MaintainCoroutines();
            }
        }

        if (!changed && !isOnVinyl)
        {
            isOnVinyl = true;
            _player.playerOn = true;
        }
    }
    #endregion

    private struct VinylAngle
    {
        //this could be better, but for now using a named value to be able to use a getter and be clear about the props
        private float _startingAngle;
        private float _rotationDistance;

        #region Members
        public VinylAngle(float start, float rotation) {
            _startingAngle = start;
            _rotationDistance = rotation;
        }
        #endregion

        #region Properties
        public float startingAngle {
            get { return _startingAngle; }
        }
        public float rotationDistance {
            get { return _rotationDistance; }
        }
        #endregion
    }
}
