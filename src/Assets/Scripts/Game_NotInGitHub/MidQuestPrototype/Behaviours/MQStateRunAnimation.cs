using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MQStateRunAnimation : TTStateMachineBehaviour<StateAnimation>
{
	// Name of the animator trigger set when the Run state is entered.
	public string _animationTrigger = string.Empty;

	private Animator _animator;

	protected override void OnStart()
	{
		// Returns before _animator is assigned and disables the component instead.
		if (_animationTrigger.Length == 0) 
		{
			Debug.LogWarning("No animation clip specified.", gameObject);
			enabled = false;
			return;
		}
		
		_animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Finished is reached only through this public call, never from Run_EnterState.
	/// </summary>
	public void AnimationFinished()
	{
		activeState = StateAnimation.Finished;
	}

	void Run_EnterState()
	{
		_animator.SetTrigger(_animationTrigger);
	}
}
