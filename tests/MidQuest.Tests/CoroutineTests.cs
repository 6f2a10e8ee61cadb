using System.Collections;
using UnityEngine;
using Xunit;

namespace MidQuest.Tests
{
	public class CoroutineTests : World
	{
		public class Mover : MonoBehaviour
		{
			public bool arrived;

			public IEnumerator MoveThenWait(Vector3 target)
			{
				yield return TTCoroutines.MoveObject(transform, target, 0.5f);
				yield return new WaitForSeconds(1f);
				arrived = true;
			}
		}

		[Fact]
		public void NestedRoutinesAndWaitsRunUnderTheTimeScale()
		{
			Mover mover = Make("Box").AddComponent<Mover>();
			mover.StartCoroutine(mover.MoveThenWait(new Vector3(0f, 0f, 4f)));
			Host.Run(0.25f);
			Assert.InRange(mover.transform.position.z, 0.5f, 3.5f);

			Host.Run(0.35f);
			Assert.Equal(new Vector3(0f, 0f, 4f), mover.transform.position);

			Time.timeScale = 0f;
			Host.Run(2f);
			Assert.False(mover.arrived);

			Time.timeScale = 1f;
			Host.Run(1.1f);
			Assert.True(mover.arrived);
		}

		[Fact]
		public void AStoppedRoutineGoesNoFurther()
		{
			Mover mover = Make("Box").AddComponent<Mover>();
			Coroutine routine = mover.StartCoroutine(mover.MoveThenWait(new Vector3(0f, 0f, 4f)));
			Host.Run(0.2f);
			mover.StopCoroutine(routine);
			float z = mover.transform.position.z;

			Host.Run(2f);
			Assert.Equal(z, mover.transform.position.z);
			Assert.False(mover.arrived);
		}
	}
}
