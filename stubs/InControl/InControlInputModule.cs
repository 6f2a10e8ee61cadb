// Stand-in for InControl's InControlInputModule (Unity UI input module): moves the EventSystem selection along the Selectables' navigation with MoveAction and clicks the selected Button with SubmitAction.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace InControl
{
	public class InControlInputModule : BaseInputModule
	{
		public PlayerAction SubmitAction { get; set; }
		/// <summary>
		/// This is never read here, while InControl's module sends a cancel event when this action
		/// is pressed.
		/// </summary>
		public PlayerAction CancelAction { get; set; }
		public PlayerTwoAxisAction MoveAction { get; set; }

		void Update()
		{
			if (!isActiveAndEnabled)
			{
				return;
			}

			EventSystem eventSystem = EventSystem.current;
			if (eventSystem == null)
			{
				return;
			}

			MoveSelection(eventSystem);
			SubmitSelection(eventSystem);
		}

		void MoveSelection(EventSystem eventSystem)
		{
			if (MoveAction == null)
			{
				return;
			}

			// Only a fresh press moves one step, while InControl's module also repeats a held
			// direction after a delay.
			bool up = MoveAction.positiveYAction.WasPressed;
			bool down = MoveAction.negativeYAction.WasPressed;
			bool left = MoveAction.negativeXAction.WasPressed;
			bool right = MoveAction.positiveXAction.WasPressed;
			if (!up && !down && !left && !right)
			{
				return;
			}

			GameObject selected = eventSystem.currentSelectedGameObject;
			if (selected == null)
			{
				if (eventSystem.firstSelectedGameObject != null)
				{
					eventSystem.SetSelectedGameObject(eventSystem.firstSelectedGameObject);
				}
				return;
			}

			Selectable selectable = selected.GetComponent<Selectable>();
			if (selectable == null)
			{
				return;
			}

			Selectable target;
			if (up)
			{
				target = selectable.FindSelectableOnUp();
			}
			else if (down)
			{
				target = selectable.FindSelectableOnDown();
			}
			else if (left)
			{
				target = selectable.FindSelectableOnLeft();
			}
			else
			{
				target = selectable.FindSelectableOnRight();
			}

			if (target != null && target.IsInteractable())
			{
				eventSystem.SetSelectedGameObject(target.gameObject);
			}
		}

		void SubmitSelection(EventSystem eventSystem)
		{
			if (SubmitAction == null || !SubmitAction.WasPressed)
			{
				return;
			}

			GameObject selected = eventSystem.currentSelectedGameObject;
			if (selected == null || !selected.activeInHierarchy)
			{
				return;
			}

			Button button = selected.GetComponent<Button>();
			if (button != null && button.isActiveAndEnabled && button.IsInteractable())
			{
				button.onClick.Invoke();
			}
		}
	}
}
