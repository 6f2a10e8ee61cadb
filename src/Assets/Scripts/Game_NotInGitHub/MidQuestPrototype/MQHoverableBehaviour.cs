/*
 * Hover is derived from MQInReach. On start, on enable and on each in-reach notification,
 * UpdateHover works out again whether this object is the one in reach and sets the state to match.
 * The Hovering_EnterState and Hovering_ExitState handlers show or hide a prompt that is
 * instantiated once from the player's prefab and then reused. On start, when the player enables
 * hover materials, it also adds an MQHighLight to each renderer in its children, inactive ones
 * included, that does not have one yet.
 */
using UnityEngine;
using UnityEngine.UI;

// Marks an interactive object. While it is MQInReach's object in reach (and hoverEnabled) it is Hovering:
// it shows the player's hover prompt with its hover text and its MQHighLights show the hover material.
public class MQHoverableBehaviour : TTStateMachineBehaviour<HoverState>
{
	public string _hoverText = "Interact";

	private bool _hoverEnabled = true;
	private MQInReach _inReach;
	private GameObject _hoverPrompt;
	private Text _hoverPromptText;

	public string hoverText
	{
		get
		{
			return _hoverText;
		}
	}

	public bool hoverEnabled
	{
		get
		{
			return _hoverEnabled;
		}
		set
		{
			_hoverEnabled = value;
			UpdateHover();
		}
	}

	/// <summary>
	/// A prompt that already exists is updated too, so the changed text appears at once.
	/// </summary>
	public void UpdateHoverText(string text)
	{
		_hoverText = text;

		if (_hoverPromptText != null)
		{
			_hoverPromptText.text = _hoverText;
		}
	}

	protected override void OnStart()
	{
		MQPlayer player = MQPlayer.instance;
		if (player != null && player._enableHoverMaterial)
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				if (r.GetComponent<MQHighLight>() == null)
				{
					r.gameObject.AddComponent<MQHighLight>();
				}
			}
		}

		_inReach = MQInReach.instance;
		if (_inReach != null)
		{
			_inReach.RegisterAllObserver(InReachDelegate, true);
		}

		UpdateHover();
	}

	protected override void OnEnabled()
	{
		if (_inReach != null)
		{
			_inReach.RegisterAllObserver(InReachDelegate, true);
		}

		UpdateHover();
	}

	protected override void OnDisabled()
	{
		if (_inReach != null)
		{
			_inReach.RemoveAllObserver(InReachDelegate);
		}

		// While disabled, the object stops counting as hovered, even if it is still the object in
		// reach.
		activeState = HoverState.HoverOff;
	}

	protected void InReachDelegate(InReachState state)
	{
		UpdateHover();
	}

	void UpdateHover()
	{
		bool hovered = _inReach != null && isActiveAndEnabled && _hoverEnabled && _inReach.objectInReach == gameObject;
		activeState = hovered ? HoverState.Hovering : HoverState.HoverOff;
	}

	void Hovering_EnterState()
	{
		ShowHoverPrompt(true);
	}

	void Hovering_ExitState()
	{
		ShowHoverPrompt(false);
	}

	void ShowHoverPrompt(bool show)
	{
		MQPlayer player = MQPlayer.instance;
		show = show && player != null && player._enableHoverPrompt;

		// The prompt is created as a child of this object the first time it is shown. Without a
		// prefab, nothing is shown.
		if (show && _hoverPrompt == null && player._hoverPromptPrefab != null)
		{
			_hoverPrompt = Instantiate(player._hoverPromptPrefab, transform);
			_hoverPromptText = _hoverPrompt.GetComponentInChildren<Text>(true);
		}

		if (_hoverPrompt != null)
		{
			if (_hoverPromptText != null)
			{
				_hoverPromptText.text = _hoverText;
			}

			_hoverPrompt.SetActive(show);
		}
	}
}
