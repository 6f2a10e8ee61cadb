using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	Places the subtitles (MQUIManager's subtitle text) by the one speaking:
//	over the speaker when they are on screen, at the screen's left or right
//	edge when they are off to that side, in the centre when there is no
//	speaker or they are behind the camera (or the speaker is the player).
//
//	___structure___
//	MQDialog shows/hides the subtitles with setSubtitlesActive and gives the
//	speaker of each line to UpdateWithNewSubtitles. The subtitles follow the
//	speaker every frame while they are shown. The state is where they are,
//	OffScreen while hidden; observers (MQDialogueDisplayer) are told of changes.
//------------------------------------------------------------------------------

public class MQSubtitleManager : TTStateMachineBehaviour<SubtitlePosition>
{
	public RectTransform _subtitleTextRectTransform;

	GameObject _speaker;
	bool _followSpeaker;

	static MQSubtitleManager _instance;
	public static MQSubtitleManager instance
	{
		get { return _instance; }
	}


	protected override void OnAwake()
	{
		_instance = this;
	}


	public void setSubtitlesActive(bool active)
	{
		FindSubtitleText();

		if (_subtitleTextRectTransform)
		{
			_subtitleTextRectTransform.gameObject.SetActive(active);
		}

		if (!active)
		{
			_speaker = null;
			_followSpeaker = false;
			activeState = SubtitlePosition.OffScreen;
		}
	}


	public void UpdateWithNewSubtitles(GameObject speaker)
	{
		FindSubtitleText();

		_speaker = speaker;
		_followSpeaker = true;
		UpdatePosition();
	}


	void All_Update()
	{
		if (_followSpeaker)
		{
			UpdatePosition();
		}
	}


	void FindSubtitleText()
	{
		if (_subtitleTextRectTransform)
		{
			return;
		}

		if (MQGameManager.instance && MQGameManager.instance.uiManager && MQGameManager.instance.uiManager.subtitleText)
		{
			_subtitleTextRectTransform = MQGameManager.instance.uiManager.subtitleText.rectTransform;
		}
	}


	void UpdatePosition()
	{
		Camera cam = Camera.main;
		Vector3 viewportPoint = new Vector3(0.5f, 0.5f, 0f);
		SubtitlePosition position = SubtitlePosition.CenterOfScreen;

		//the player speaks from behind the camera: no speaker to follow
		if (_speaker && cam && !cam.transform.IsChildOf(_speaker.transform))
		{
			viewportPoint = cam.WorldToViewportPoint(GetSpeakerPoint());

			if (viewportPoint.z > 0f)
			{
				if (viewportPoint.x < 0f)
				{
					position = SubtitlePosition.LeftOfScreen;
				}
				else if (viewportPoint.x > 1f)
				{
					position = SubtitlePosition.RightOfScreen;
				}
				else if (viewportPoint.y >= 0f && viewportPoint.y <= 1f)
				{
					position = SubtitlePosition.OnCharacter;
				}
			}
		}

		MoveSubtitleText(position, viewportPoint);
		activeState = position;
	}


	//over the speaker's head when we know where it is
	Vector3 GetSpeakerPoint()
	{
		Collider speakerCollider = _speaker.GetComponent<Collider>();
		if (speakerCollider)
		{
			Bounds bounds = speakerCollider.bounds;
			return new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
		}

		return _speaker.transform.position;
	}


	//the subtitle canvas is in screen space: positions are in pixels
	void MoveSubtitleText(SubtitlePosition position, Vector3 viewportPoint)
	{
		if (!_subtitleTextRectTransform)
		{
			return;
		}

		Rect rect = _subtitleTextRectTransform.rect;
		Vector2 pivot = _subtitleTextRectTransform.pivot;
		float minX = rect.width * pivot.x;
		float maxX = Screen.width - rect.width * (1f - pivot.x);
		float minY = rect.height * pivot.y;
		float maxY = Screen.height - rect.height * (1f - pivot.y);

		Vector3 newPosition = _subtitleTextRectTransform.position;
		newPosition.y = Screen.height * 0.5f;

		switch (position)
		{
			case SubtitlePosition.OnCharacter:
				newPosition.x = Mathf.Clamp(viewportPoint.x * Screen.width, minX, maxX);
				newPosition.y = Mathf.Clamp(viewportPoint.y * Screen.height, minY, maxY);
				break;

			case SubtitlePosition.LeftOfScreen:
				newPosition.x = minX;
				break;

			case SubtitlePosition.RightOfScreen:
				newPosition.x = maxX;
				break;

			default:
				newPosition.x = Screen.width * 0.5f;
				break;
		}

		_subtitleTextRectTransform.position = newPosition;
	}
}
