using UnityEngine;

public class MQInspectorTextBehaviour : MQDialogueDisplayer
{
    /// <summary>
    /// Refers to whichever instance ran Awake last.
    /// </summary>
    private static MQInspectorTextBehaviour _instance;
    public static MQInspectorTextBehaviour instance
    {
        // Logs an error when no instance has run Awake yet, but still returns null to the caller.
        get
        {
            //this should already be referenced before we need it
            if (!_instance)
                Debug.LogError("MQInspectorTextBehaviour not found!");
            return _instance;
        }
    }


    protected override void Awake()
    {
        // Set before base.Awake so the singleton exists as soon as this object wakes.
        _instance = this;
        base.Awake();
    }


    protected override void Start()
    {
        // Sets the default prompt before base.Start stores the default position and registers for
        // subtitle changes.
        _instance._text.text = "Pick up?";
        base.Start();
    }


    #region Text Control

    public static void DisplayMultipleDialogues(string[] texts, float displayTime)
    {
        instance.StartCoroutine(instance.ShowMultipleDialogues(texts, displayTime));
    }


    public static void DisplayDialogue(string text, float displayTime)
    {
        instance.StartCoroutine(instance.ShowDialogue(text, displayTime));
    }


    public static void FadeIn(float fadeInSpeed = 2.0f)
    {
        //set the coroutine parameters
        instance._fadingIn = true;
        instance._lerpSpeed = fadeInSpeed;
        instance._lerpTime = 1f - instance._lerpTime; //inverse so the lerp time can work the speed

        if (!instance._isCoroutineRunning)
        {
            instance.StartCoroutine(instance.LerpTextAlpha());
        }
    }


    public static void FadeOut(float fadeOutSpeed = 0.2f)
    {
        //set the coroutine parameters
        instance._fadingIn = false;
        instance._lerpSpeed = fadeOutSpeed;
        instance._lerpTime = 1f - instance._lerpTime; //inverse so the lerp time can work the speed

        if (instance._isCoroutineRunning == false)
        {
            instance.StartCoroutine(instance.LerpTextAlpha());
        }
    }

    #endregion
}
