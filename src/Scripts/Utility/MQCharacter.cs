/*
 * Holds a character model in a fixed animation pose and fits its box collider to that pose, in
 * edit mode as well as play mode. UpdatePose freezes the Animator at _animationTime in
 * _animationName, then starts a coroutine. The coroutine waits one frame with off-screen skinning
 * forced on, sizes the collider to the model's render bounds and restores the renderer setting.
 * Start and the MQSBTrackable callback trigger pose updates. A static map turns Character values
 * into inventory item IDs for GetCharacter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	Controls the animation posing and map collider for character models in menus.
//	
//------------------------------------------------------------------------------

[ExecuteInEditMode, MQSBTrackable(true, 0, null)]
public class MQCharacter : MonoBehaviour, MQSBTrackableCallback
{
    [MQSBTrackable(true, 0, null)] public string _animationName = string.Empty;
    /// <summary>
    /// Normalised clip time passed to Animator.Play: 0 is the start of the clip and 1 the end.
    /// </summary>
    [MQSBTrackable(true, 0, null)] [Range(0.0f, 1.0f)] public float _animationTime;
    public Character _character;

    /// <summary>
    /// Lets Init look up the components only once.
    /// </summary>
    private bool _hasInit;
    private Animator _animator;
    private BoxCollider _collider;
    /// <summary>
    /// Non-null while a collider update is pending; UpdatePose checks it so only one update runs at
    /// a time.
    /// </summary>
    private System.Collections.IEnumerator _updateColliderRoutine;
    private SkinnedMeshRenderer _skinRenderer;


    /// <summary>
    /// Seven Character values have an entry. None, Lisa and Other have none, so GetCharacter
    /// returns null for them.
    /// </summary>
    private static Dictionary<Character, MQCommonItems.Characters> sCharacterKeys;



    /// <summary>
    /// A change to either pose field re-applies the pose; other tracked fields are ignored.
    /// </summary>
    void MQSBTrackableCallback.TrackableFieldUpdated(string fieldName, object fieldValue)
    {
        if (fieldName == "_animationName" || fieldName == "_animationTime")
            UpdatePose();

    }


    //static
    static MQCharacter()
    {
        sCharacterKeys = new Dictionary<Character, MQCommonItems.Characters>()
        {
            {Character.Linton, MQCommonItems.Characters.Linton},
            {Character.Rose, MQCommonItems.Characters.Rose},
            {Character.Sophie, MQCommonItems.Characters.Sophie},
            {Character.Annette, MQCommonItems.Characters.Annette},
            {Character.Gordon, MQCommonItems.Characters.Gordon},
            {Character.John, MQCommonItems.Characters.John},
            {Character.Lucy, MQCommonItems.Characters.Lucy}
        };
    }


    public enum Character
    {
        /// <summary>
        /// The other values count up from here, so inserting a member renumbers every value after
        /// it.
        /// </summary>
        None = 0,
        Linton,
        Rose,
        Sophie,
        Annette,
        Gordon,
        Lisa,
        John,
        Other,
        Lucy
    }

    public static GameObject GetCharacter(Character characterID)
    {
        if (!sCharacterKeys.ContainsKey(characterID))
            return null;


        MQCommonItems.Characters itemID = sCharacterKeys[characterID];
        // The item is null-checked, so a character with no inventory item also yields null.
        MQItem item = MQInventory.instance.GetItem(itemID);

        if (item != null)
        {
            return item.gameObject;
        }

        return null;
    }


    //MonoBehaviour
    private void Start()
    {
        if (!_hasInit)
            Init();

        UpdatePose();
    }

    //Init
    private void Init()
    {
        _animator = GetComponent<Animator>();
        _collider = GetComponent<BoxCollider>();
        _skinRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

        _hasInit = true;
    }

    //Pose
    private void UpdatePose()
    {
        if (_animator && _animator.isInitialized)
        {
            // Speed 0 keeps the animator from advancing past the sampled time, and Update(0)
            // applies the pose now instead of on the next frame.
            _animator.speed = 0;
            _animator.Play(_animationName, -1, _animationTime);
            _animator.Update(0);
        }

        //update the collider to match the new pose
        if (_updateColliderRoutine == null)
        {
            // The routine is stored before it starts, so another UpdatePose during the one-frame
            // wait sees it and does not start a second one.
            _updateColliderRoutine = UpdateCharacterCollider();
            StartCoroutine(_updateColliderRoutine);
        }
    }


    //Collider
    private IEnumerator UpdateCharacterCollider()
    {
        if (_skinRenderer == null || _collider == null)
        {
            // Cleared before exiting early, so later pose updates can still start a collider pass.
            _updateColliderRoutine = null;
            yield break;
        }

        //store whatever updateOffScreen value we had from the inspector
        bool updateWhenOffscreen = _skinRenderer.updateWhenOffscreen;

        // Forced on for one frame so the skinned mesh bounds follow the new pose even when the
        // model is off screen.
        _skinRenderer.updateWhenOffscreen = true;
        yield return null;

        // Checked again after the frame wait, in case the collider was destroyed in the meantime.
        if (_collider != null)
        {
            Bounds modelBounds = transform.GetRenderBounds(true);
            _collider.SetBounds(modelBounds);
        }

        //set the update offscreen property back to its value in the inspector
        _skinRenderer.updateWhenOffscreen = updateWhenOffscreen;

        // Cleared last, so the next UpdatePose can start a new pass.
        _updateColliderRoutine = null;
    }

}
