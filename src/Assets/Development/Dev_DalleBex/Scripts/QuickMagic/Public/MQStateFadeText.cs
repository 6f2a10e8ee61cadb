/*
 * Fades the attached Text's alpha in or out with a coroutine when the TextFade state machine
 * enters FadeIn or FadeOut, then sets the state back to None.
 */
using UnityEngine;
using System.Collections;
using TTSDK;

using TTSDK.UIRedux;
using UnityEngine.UI;

[TTStateMachineLiveEditor(false)]
[RequireComponent(typeof(Text))]
public class MQStateFadeText : TTStateMachineBehaviour<TextFade> {
    
    private Text _textComponent;

	protected override void OnStart() {
		_textComponent = GetComponent<Text>();
	}

	void FadeIn_EnterState()
	{
        // Stops any running fade so that two coroutines never write the colour at the same time.
        StopAllCoroutines();
        StartCoroutine(FadeIn());
	}

	void FadeOut_EnterState()
	{
        StopAllCoroutines();
        StartCoroutine(FadeOut());
	}

	IEnumerator FadeIn()
	{
		
		Color col = _textComponent.color;
		col.a = 0.005f;
		
		// Yielding a plain value waits one frame, so growing 0.005 by 10% per frame passes 0.998
		// after 56 frames.
		while(col.a < 0.998f){
			col.a *= 1.1f;
			_textComponent.color = col;
			yield return 30;
		}
		col.a = 1.0f;
		_textComponent.color = col;
		activeState = TextFade.None;
	}

	IEnumerator FadeOut()
	{
		Color col = _textComponent.color;
		
		while(col.a > 0.001f){
			// Shrinks alpha by 10% per frame, so from full alpha it drops below 0.001 after 66
			// frames.
			col.a *= 0.9f;
			_textComponent.color = col;
			yield return 30;
		}
		col.a = 0.0f;
		_textComponent.color = col;
		activeState = TextFade.None;
	}
}
