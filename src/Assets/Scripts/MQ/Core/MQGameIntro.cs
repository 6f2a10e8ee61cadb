/*
 * Intro sequence that locks the screen through the mouse-look instance and ramps the audio. It
 * then plays a timed series of fade triggers on a "presents" animator and a logo animator before
 * asking the game manager to start the game.
 */
using System.Collections;
using UnityEngine;

public class MQGameIntro : MQUIMenu
{
    [SerializeField]
    private Animator _presentsAnimation;

    [SerializeField]
    private Animator _logoAnimation;

    public override string menuID => "GameIntro";

    public override string selectButton => null;

    protected override void OnStart()
    {
    }

    protected override void OnEnter()
    {
        TTMouseLook.instance.lockEnabled = true;
        TTMouseLook.instance.UpdateScreenLock(true);
        MQGameManager.instance.RampAudio();
        StartCoroutine(FadeInOutRoutine());
    }

    /// <summary>
    /// Realtime waits ignore Time.timeScale: a 1 s delay, presents shown for 5 s, a 1 s gap, the
    /// logo shown for 2.5 s, then 3.5 s more. StartGame runs about 13 s after entry.
    /// </summary>
    private IEnumerator FadeInOutRoutine()
    {
        yield return new WaitForSecondsRealtime(1f);
        _presentsAnimation.SetTrigger("FadeIn");
        yield return new WaitForSecondsRealtime(5f);
        _presentsAnimation.SetTrigger("FadeOut");
        yield return new WaitForSecondsRealtime(1f);
        _logoAnimation.SetTrigger("FadeIn");
        yield return new WaitForSecondsRealtime(2.5f);
        _logoAnimation.SetTrigger("FadeOut");
        yield return new WaitForSecondsRealtime(3.5f);
        MQGameManager.instance.StartGame();
    }
}
