/*
 * A timer singleton that counts up from zero while Lucy is Watching and down in every other state.
 * instance returns whichever object ran OnAwake most recently.
 */
using UnityEngine;

public class MQLucyFaintBehaviour : TTTimer
{
  private MQLucyManager _lucy;

  private static MQLucyFaintBehaviour _instance;
  public static MQLucyFaintBehaviour instance
  {
    get
    {
      return _instance;
    }
  }

  protected override void OnAwake()
  {
    _instance = this;
  }

  protected override void OnStart()
  {
    _lucy = MQLucyManager.instance;

    resetValue = 0f;
    _lucy.RegisterAllObserver(OnLucyStateChanged, true);
  }

  protected void OnLucyStateChanged(MQLucyState state)
  {
    switch (state)
    {
      case MQLucyState.Watching:
        activeState = TimerState.Incrementing;
        break;
      default:
        activeState = TimerState.Decrementing;
        break;
    }
  }
}
