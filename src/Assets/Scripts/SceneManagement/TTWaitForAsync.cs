using UnityEngine;

// Yields until the current async operation has finished (a scene load held back from activation counts as finished at 0.9)
public class TTWaitForAsync : CustomYieldInstruction
{
	AsyncOperation _operation;

	public TTWaitForAsync(AsyncOperation operation)
	{
		_operation = operation;
	}

	public void ChangeOperation(AsyncOperation operation)
	{
		_operation = operation;
	}

	public override bool keepWaiting
	{
		get
		{
			if (_operation == null || _operation.isDone)
			{
				return false;
			}

			// Loading stops at 0.9 and never completes while allowSceneActivation is off
			if (!_operation.allowSceneActivation && _operation.progress >= 0.9f)
			{
				return false;
			}

			return true;
		}
	}
}
