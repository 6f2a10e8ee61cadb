/*
 * Fades a UI image's alpha between clear (Off) and black (On) as the state changes, running one
 * fade coroutine at a time. The first instance to wake becomes the static instance. Entering a
 * state starts a fade from the far end, while SetStateInstant writes the alpha directly and raises
 * _instantChange around the state change so the enter handlers skip their fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MQFadeToBlack : TTStateMachineBehaviour<FadeToBlackState>
{
	public Image _image;

	public float _fadeDuration = 1.0f;
	private Coroutine _coroutine;
	private bool _instantChange;

	private static MQFadeToBlack _instance;

	public static MQFadeToBlack instance
	{
		get
		{
			if (!_instance)
			{
				Debug.LogError("MQFadeToBlack not instantiated.");
			}
			return _instance;
		}
	}

	protected override void OnAwake()
	{
		if (_instance == null) 
		{
			_instance = this;

			if (!_image) 
			{
				Debug.LogError("MQFadeToBlack - Image not set!");
			}
		}
	}

	void Off_EnterState()
	{
		if(_instantChange)
		{
			// instant changes skip the fade
			return;
		}

		if (_coroutine != null) 
		{
			StopCoroutine(_coroutine);
		}
		// The fade starts from full alpha, not the current one, so interrupting a half-done fade
		// to black snaps to black before clearing.
		_coroutine = StartCoroutine(FadeTo(1.0f, 0.0f));
	}

	void On_EnterState()
	{
		if (_instantChange)
		{
			// instant changes skip the fade
			return;
		}

		if (_coroutine != null) 
		{
			StopCoroutine(_coroutine);
		}
		_coroutine = StartCoroutine(FadeTo(0.0f, 1.0f));
	}

	IEnumerator FadeTo(float fadeFrom, float fadeTo)
	{
		Color col = _image.color;
		float fadeTime = 0.0f;

		if (_fadeDuration > 0.0f) 
		{
			do 
			{
				// fadeTime is a fraction of _fadeDuration; with 1 second at 60 fps each frame adds
				// about 0.0167.
				fadeTime += Time.deltaTime / _fadeDuration;
				// Lerp clamps fadeTime at 1, so alpha reaches fadeTo and the loop ends.
				col.a = Mathf.Lerp(fadeFrom, fadeTo, fadeTime);
				_image.color = col;
				yield return MQGameManager.MaintainCoroutines();
			} while (!Mathf.Approximately(col.a, fadeTo));
		}

		col.a = fadeTo;
		_image.color = col;
		_coroutine = null;
	}

	public void SetStateInstant(FadeToBlackState state)
	{
		if (_coroutine != null) 
		{
			StopCoroutine(_coroutine);
			_coroutine = null;
		}

		Color col = _image.color;
		col.a = (state == FadeToBlackState.On ? 1.0f : 0.0f);
		_image.color = col;

		// The enter handlers read this flag while the state changes, so it must wrap the
		// assignment.
		_instantChange = true;
		activeState = state;
		_instantChange = false;
	}

	public void SetToBlack()
	{
		SetStateInstant(FadeToBlackState.On);
	}

	public void SetToClear()
	{
		SetStateInstant(FadeToBlackState.Off);
	}
}
