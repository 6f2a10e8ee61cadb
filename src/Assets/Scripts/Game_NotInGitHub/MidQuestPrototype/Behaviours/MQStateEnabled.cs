/*
 * Mirrors the Enabled/Disabled state onto a list of scripts and, optionally, onto this
 * GameObject's active flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class MQStateEnabled : MQUnseenStateBehaviour<EnabledState>
{
	public bool _toggleThisObject = true;
	public List< MonoBehaviour > _Components = new List<MonoBehaviour>();

	/// <summary>
	/// At start only the listed scripts are synced to the current state; the GameObject's active
	/// flag is left alone until a state is entered.
	/// </summary>
	override protected void OnStart()
	{
		base.OnStart();
		bool isEnabled = (activeState == EnabledState.Enabled);

		foreach(MonoBehaviour script in _Components) 
		{
			script.enabled = isEnabled;
		}
	}

	private void Enabled_EnterState()
	{
		if (_toggleThisObject) 
		{
			// make sure the object is visible
			gameObject.SetActive(true);
		}
		foreach(MonoBehaviour script in _Components) 
		{
			script.enabled = true;
		}
	}

	private void Disabled_EnterState()
	{
		if (_toggleThisObject) 
		{
			// disable the object visually
			gameObject.SetActive(false);
		}
		foreach(MonoBehaviour script in _Components) 
		{
			script.enabled = false;
		}
	}
}
