/*
 * Shows a one-time prompt for the phone flashlight. When this TTTimer first reaches its limit, it
 * shows dialogue through an MQDialogueDisplayer added to the same GameObject. The displayer's
 * listener callbacks fade a child Image in and out. Pressing Torch resets the timer, hides the
 * dialogue and unregisters the input. _hasShown is static, so the prompt appears at most once per
 * play session.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MQLightTrainingPrompt : TTTimer, MQiDialogueListener {
	private static MQLightTrainingPrompt _instance = null;
	private Image _img;
	private static bool _hasShown;
	private MQDialogueDisplayer _displayer;
	private Coroutine _coroutine;
	
	public float _lerpSpeed = 2;

	public static MQLightTrainingPrompt instance
	{
		get{ return _instance; }
	}


	void MQiDialogueListener.DialogueHasStarted()
	{
	}

	void MQiDialogueListener.DialogueHasEnded()
	{
	}

	void MQiDialogueListener.DialogueLineBeingShown(float fadeInSpeed)
	{
		// The image is faded in only for non-keyboard input, but it is always faded out.
		if (!MQControls.InputIsKeyboard())
		{
			_lerpSpeed = fadeInSpeed;
			_coroutine = this.StartCoroutineAfterNext(fadeImage(true), _coroutine, InterruptCoroutine.Yes);
		}
	}

	void MQiDialogueListener.DialogueLineIsFullyVisible()
	{
	}

	void MQiDialogueListener.DialogueLineBeingHidden(float fadeOutSpeed)
	{
		_lerpSpeed = fadeOutSpeed;
		_coroutine = this.StartCoroutineAfterNext(fadeImage(false), _coroutine, InterruptCoroutine.Yes);
	}

	void MQiDialogueListener.DialogueLineNoLongerVisible()
	{
	}

	protected override void OnStart()
	{
		base.OnStart ();

		_img = GetComponentInChildren<Image> ();
		_img.enabled = false;

		//prepare the displayer
		_displayer = gameObject.AddComponent<MQDialogueDisplayer> ();
		_displayer.RegisterDialogueListener (this);
	}

	protected override void OnAwake()
	{
		_instance = this;
		base.OnAwake ();
	}

	protected void Incrementing_EnterState()
	{
		// The Torch input is registered only until the prompt has been shown.
		if (!_hasShown)
		{
			//register this object with the input manager (torch)
			TTInputManager.Register ("Torch", OnTorchPressed, TTInputManager.State.Pressed);
		}
	}

	protected override void AtLimit_EnterState()
	{
		base.AtLimit_EnterState ();

		if (!_hasShown)
		{
			// Keyboard input gets an "[F]" key hint in front of the text.
			_displayer.DisplayDialogue("" + (MQControls.InputIsKeyboard() ? "[F]" : string.Empty) + " Phone Flashlight", 5f);
			_hasShown = true;
		}
	}

	bool OnTorchPressed(TTInputManager.Action action)
	{
		activeState = TimerState.Reset;
		_displayer.hideDialogue = true;
		TTInputManager.Remove ("Torch", OnTorchPressed);
		return false;
	}

	/// <summary>
	/// Always runs from alpha 0 to 1 or from 1 to 0, rather than from the image's current alpha.
	/// </summary>
	protected IEnumerator fadeImage(bool fadeIn)
	{
		//lerp to the target intensity
		float time = 0;
		float currentAlpha = _img.color.a;
		Color newColour = _img.color;

		if (fadeIn)
		{
			_img.enabled = true;
		}

		while (time < 1)
		{
			// Time advances by deltaTime divided by _lerpSpeed, so a fade lasts about _lerpSpeed
			// seconds. For example, a speed of 2 at 60 fps takes about 120 frames.
			time += Time.deltaTime * (1 / _lerpSpeed);
			currentAlpha = Mathf.Lerp (fadeIn ? 0 : 1, fadeIn ? 1 : 0, TTEasing.EaseInOut(time, TTEasing.Type.Sine));

			//assign the colour
			newColour.a = currentAlpha;
			_img.color = newColour;

			yield return MQGameManager.MaintainCoroutines();
		}

		if (!fadeIn)
		{
			_img.enabled = false;
		}

	}
}
