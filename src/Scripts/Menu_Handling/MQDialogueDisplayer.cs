using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//------------------------------------------------------------------------------
//	___info___
//	A simple time based fading and showing text behaviour.
//	
//	___structure___
//	Inherit from this to provide the logic for showing dialogue through fading ect.
//	
//------------------------------------------------------------------------------

public class MQDialogueDisplayer : MonoBehaviour
{
    protected bool _hideDialogue;
    protected bool _dialogueOnDisplay;
    protected Text _text;
    protected float _alphaTarget;
    protected float _lerpTime;
    protected bool _isCoroutineRunning;
    protected List<MQiDialogueListener> _dialogueListeners;

    protected RectTransform _rectTransform;
    protected Vector3 _defaultTransformPosition;
    protected string _defaultText = "Pick up?";
    protected float _lerpSpeed = 0.5f;
    protected bool _fadingIn = true;


    /// <summary>
    /// A hide request sticks only while a line is on display. Otherwise it is forced to false, so
    /// it cannot cut short the next line.
    /// </summary>
    public bool hideDialogue
    {
        //check for a current dialogue on display so we don't stop another dialogue by accident
        get { return _hideDialogue; }
        set { _hideDialogue = _dialogueOnDisplay ? value : false; }
    }


    protected virtual void Awake()
    {
        _text = GetComponent<Text>();

        if (!_text)
            Debug.LogError("no text component found on this game object.");

        _dialogueListeners = new List<MQiDialogueListener>();
    }


    protected virtual void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _defaultTransformPosition = _rectTransform.position;

        //register subtitle position observer
        MQSubtitleManager.instance.RegisterAllObserver(SubtitlePositionHasChanged, true);
    }


    protected void OnEnable()
    {
        if (MQSubtitleManager.instance)
        {
            MQSubtitleManager.instance.RegisterAllObserver(SubtitlePositionHasChanged, true);
        }
    }


    protected void OnDisable()
    {
        if (MQSubtitleManager.instance)
        {
            MQSubtitleManager.instance.RemoveAllObserver(SubtitlePositionHasChanged);
        }
    }


    public void RegisterDialogueListener(MQiDialogueListener listener)
    {
        if (_dialogueListeners.Contains(listener) == false)
        {
            _dialogueListeners.Add(listener);
        }
    }


    public void DeregisterDialogueListener(MQiDialogueListener listener)
    {
        if (_dialogueListeners.Contains(listener) == true)
        {
            _dialogueListeners.Remove(listener);
        }
    }


    /// <summary>
    /// Returns early while the text is fully transparent, so the position is only corrected while
    /// the text is visible.
    /// </summary>
    protected void SubtitlePositionHasChanged(SubtitlePosition position)
    {
        //dont bother if dialogue isn't visible
        if (_text.color.a <= 0)
            return;

        switch (position)
        {
            //subtitles are on top, shift up to prevent overlapping
            case SubtitlePosition.LeftOfScreen:
            case SubtitlePosition.RightOfScreen:
            case SubtitlePosition.CenterOfScreen:
            {
                //determine how much corssair needs to be shifted up 
                RectTransform subtitleTextTransform = MQSubtitleManager.instance._subtitleTextRectTransform;
                // The shift always starts from the position stored in Start, so repeated calls do
                // not add up. For example, a 40-unit-tall subtitle box puts the text 40 above its
                // default.
                float subShift = subtitleTextTransform.rect.height;

                //shift corssair upwards
                Vector3 newPosition = _defaultTransformPosition;
                newPosition.y += subShift;
                _rectTransform.position = newPosition;
                break;
            }
            
            //subtitles are NOT on top, move back to original position
            default:
                _rectTransform.position = _defaultTransformPosition;
            break;
            
        }
    }

    
    /// <summary>
    /// If a fade is already running, mirroring the progress lets that coroutine continue from the
    /// matching point. For example, 0.3 into a fade-out becomes 0.7 into this fade-in. If no fade
    /// is running, LerpTextAlpha resets the progress to 0 anyway.
    /// </summary>
    protected void FadeIn(float fadeInSpeed = 2.0f)
    {
        //set the coroutine parameters
        _fadingIn = true;
        _lerpSpeed = fadeInSpeed;
        _lerpTime = 1f - _lerpTime; //inverse so the lerp time can work the speed

        if (_isCoroutineRunning == false)
        {
            StartCoroutine(LerpTextAlpha());
        }
    }

    
    protected void FadeOut(float fadeOutSpeed = 0.2f)
    {
        //set the coroutine parameters
        _fadingIn = false;
        _lerpSpeed = fadeOutSpeed;
        _lerpTime = 1f - _lerpTime; //inverse so the lerp time can work the speed

        if (_isCoroutineRunning == false)
        {
            StartCoroutine(LerpTextAlpha());
        }
    }

    
    /// <summary>
    /// Only one fade runs at a time, guarded by _isCoroutineRunning. Alpha always runs between the
    /// fixed ends 0 and 1, not from the current alpha.
    /// </summary>
    protected IEnumerator LerpTextAlpha()
    {
        _isCoroutineRunning = true;
        _lerpTime = 0;
        float currentAlpha = _text.color.a;
        Color newColour = _text.color;

        while (_lerpTime < 1f)
        {
            // The speed value works as a duration in seconds. 2.0 fades over about 2 s, and 0.2
            // over about 0.2 s.
            _lerpTime += Time.deltaTime * (1f / _lerpSpeed);
            // Mathf.Lerp clamps its t, so an overshoot past 1 on the last step still lands exactly
            // on the end alpha.
            currentAlpha = Mathf.Lerp(_fadingIn ? 0 : 1, _fadingIn ? 1 : 0, TTEasing.EaseInOut(_lerpTime, TTEasing.Type.Sine));

            newColour.a = currentAlpha;
            _text.color = newColour;

            yield return MQGameManager.MaintainCoroutines();
        }

        _lerpTime = 0;
        _isCoroutineRunning = false;
    }

    
    public void DisplayMultipleDialogues(string[] texts, float displayTime)
    {
        StartCoroutine(ShowMultipleDialogues(texts, displayTime));
    }

    
    public void DisplayDialogue(string text, float displayTime)
    {
        StartCoroutine(ShowDialogue(text, displayTime));
    }

    
    /// <summary>
    /// Listeners hear Started and Ended once around the whole batch. An empty array sends both
    /// straight away.
    /// </summary>
    protected IEnumerator ShowMultipleDialogues(string[] texts, float time = 5f)
    {
        NotifyDialogueHasStarted();

        for (int i = 0; i < texts.Length; i++)
        {
            // Yielding the nested routine runs each line to completion before the next one starts.
            yield return ShowDialogue(texts[i], time);
        }

        NotifyDialogueHasEnded();
    }

    
    protected IEnumerator ShowDialogue(string text, float time = 5f, float fadeInSpeed = 2.0f, float fadeOutSpeed = 0.2f)
    {
        //wait for coroutine to be free and any dialogue on display to be hidden so we can use it
        while (_isCoroutineRunning || _dialogueOnDisplay)
            yield return MQGameManager.MaintainCoroutines();

        NotifyDialogueLineBeingShown(fadeInSpeed);

        _dialogueOnDisplay = true;
        _text.text = text;

        //set the coroutine parameters
        _fadingIn = true;
        _lerpSpeed = fadeInSpeed;
        _lerpTime = 1f - _lerpTime; //inverse so the lerp time can work the speed

        //start the coroutine running, enjoy the show!
        yield return StartCoroutine(LerpTextAlpha());

        NotifyDialogueLineIsFullyVisible();

        float waitTime = 0;
        // The hold ends after the given time or as soon as hideDialogue is set.
        while (waitTime < time && _hideDialogue == false)
        {
            waitTime += Time.deltaTime;

            yield return MQGameManager.MaintainCoroutines();
        }

        NotifyDialogueLineBeingHidden(fadeOutSpeed);

        // Both flags are cleared before the fade-out. StartCoroutine runs LerpTextAlpha up to its
        // first yield at once, so _isCoroutineRunning is already true again and waiting lines
        // still hold back.
        hideDialogue = false;
        _dialogueOnDisplay = false;

        //set the coroutine parameters
        _fadingIn = false;
        _lerpSpeed = fadeOutSpeed;
        _lerpTime = 1f - _lerpTime; //inverse so the lerp time can work the speed

        //show die!!
        yield return StartCoroutine(LerpTextAlpha());

        NotifyDialogueLineNoLongerVisible();
    }

    #region Notify Listeners

    protected void NotifyDialogueHasStarted()
    {
        // A listener must not register or deregister from inside a callback, because changing the
        // list during foreach throws.
        foreach (var listener in _dialogueListeners)
        {
            listener.DialogueHasStarted();
        }
    }

    
    private void NotifyDialogueHasEnded()
    {
        foreach (var listener in _dialogueListeners)
        {
            listener.DialogueHasEnded();
        }
    }

    
    private void NotifyDialogueLineBeingShown(float fadeInSpeed)
    {
        foreach (var listener in _dialogueListeners)
        {
            listener.DialogueLineBeingShown(fadeInSpeed);
        }
    }

    
    private void NotifyDialogueLineIsFullyVisible()
    {
        foreach (var listener in _dialogueListeners)
        {
            listener.DialogueLineIsFullyVisible();
        }
    }

    
    private void NotifyDialogueLineBeingHidden(float fadeOutSpeed)
    {
        foreach (var listener in _dialogueListeners)
        {
            listener.DialogueLineBeingHidden(fadeOutSpeed);
        }
    }

    
    private void NotifyDialogueLineNoLongerVisible()
    {
        foreach (var listener in _dialogueListeners)
        {
            listener.DialogueLineNoLongerVisible();
        }
    }

    #endregion
}
