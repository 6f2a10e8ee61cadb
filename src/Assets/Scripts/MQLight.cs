/*
 * Switches a light fixture on or off by enabling or disabling every Light under it and by swapping
 * its listed renderers between per-instance copies of an on material and an off material. OnStart
 * collects the lights, checks the materials and applies the starting state. After that, the state
 * machine's On and Off entry handlers do the switching. MQLightFlickerBehaviour reads
 * _lightSources and _onMaterialCopy from here.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[TTKeepEnabledWhenInvisible]
public class MQLight : TTStateMachineBehaviour<LightState> {
	/// <summary>
	/// Filled from the children in OnStart. A flicker behaviour that reads it before then may find
	/// it empty.
	/// </summary>
	[HideInInspector]
	public Light[] _lightSources;

	public Material _onMaterial;
	public Material _offMaterial;
	/// <summary>
	/// These copies are made with new Material in OnStart, so changing them (such as the flicker's
	/// emission changes) leaves the shared assets untouched. They stay null unless both source
	/// materials are set.
	/// </summary>
	[NonSerialized]
	public Material _onMaterialCopy;
	[NonSerialized]
	public Material _offMaterialCopy;
	public List<Renderer> _lightRenderer = new List<Renderer>();


	protected override void OnStart()
	{
		//find all the light sources
		_lightSources = GetComponentsInChildren<Light>();

		if (_lightRenderer.Count > 0)
		{
			// If either material is missing, the renderer list is set to null. From then on only
			// the Light components get toggled.
			if (!_onMaterial || !_offMaterial)
			{
				_lightRenderer = null;
				_onMaterial = null;
				_offMaterial = null;
				Debug.LogWarning("A light renderer was specified but not all materials were specifed.");
			}
			else
			{
				_onMaterialCopy = new Material(_onMaterial);
				_offMaterialCopy = new Material(_offMaterial);
			}
		}

		//check the intitial state
		if (activeState == LightState.Off)
			LightsOff();
		else
			LightsOn();
	}

	public void Off_EnterState()
	{
		LightsOff();
	}

	public void On_EnterState()
	{
		LightsOn();
	}

	private void LightsOff()
	{
		// This null check is needed because OnStart may have cleared the list.
		if (_lightRenderer != null && _lightRenderer.Count > 0)
		{
			//switch the materials
			foreach (Renderer re in _lightRenderer)
			{
				if (re != null)
					re.material = _offMaterialCopy;
			}
		}

		//switch the lights
		foreach (Light li in _lightSources)
		{
			if (li != null)
				li.enabled = false;
		}
	}

	private void LightsOn()
	{
		if (_lightRenderer != null && _lightRenderer.Count > 0)
		{
			//switch the materials
			foreach (Renderer re in _lightRenderer)
			{
				if (re != null)
					re.material = _onMaterialCopy;
			}
		}

		//switch the lights
		foreach (Light li in _lightSources)
		{
			if (li != null)
				li.enabled = true;
		}
	}
}
