/*
 * Checks state machines that switch on their own, using the test world's Make, Frames and Host.Run
 * to build objects and advance frames or time. Observers registered through RegisterAllObserver or
 * RegisterObserver report states into a Listener's heard list, which the tests compare in order.
 * CameraProbe records the main camera's position each LateUpdate so a shake can be measured
 * against the camera's rest point.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace MidQuest.Tests
{
	public class StateMachineTests : World
	{
		[Fact]
		public void LightSwitchesItsChildLightsAndTellsObservers()
		{
			GameObject lamp = Make("Lamp");
			Light bulb = Make("Bulb", lamp.transform).AddComponent<Light>();
			MQLight light = lamp.AddComponent<MQLight>();
			Listener listener = Make("Listener").AddComponent<Listener>();
			// RegisterAllObserver hears every state, including the Off the light starts in, as the
			// last assert shows.
			light.RegisterAllObserver(listener.Hear<LightState>);
			Frames(1);
			// One frame is enough for the light to start Off and disable its child Light.
			Assert.False(bulb.enabled);

			// Setting activeState switches the child lights at once and keeps the previous state
			// in lastActiveState.
			light.activeState = LightState.On;
			Assert.True(bulb.enabled);
			Assert.Equal(LightState.Off, light.lastActiveState);

			// currentState is the numeric form of the state; here 0 is Off, with the same effect
			// as setting activeState.
			light.currentState = 0;
			Assert.False(bulb.enabled);
			// The observer heard the starting Off, then On, then Off.
			Assert.Equal(new object[] { LightState.Off, LightState.On, LightState.Off }, listener.heard);
		}

		[Fact]
		public void CameraShakeMovesTheMainCameraForItsDurationThenRests()
		{
			// The camera rests away from the origin at (1, 2, 3), the point each probed position
			// is compared with.
			GameObject eyes = Make("Eyes", null, new Vector3(1f, 2f, 3f));
			eyes.tag = "MainCamera";
			eyes.AddComponent<Camera>();
			CameraProbe probe = eyes.AddComponent<CameraProbe>();
			MQCameraShake shake = Make("Shaker").AddComponent<MQCameraShake>();
			shake._duration = 3f;
			Frames(1);

			shake.activeState = CameraShake.On;
			// After 2.9 of the 3 second _duration, at least one frame saw the camera more than
			// 0.001 from its rest point, and the state is still On.
			Host.Run(2.9f);
			Assert.Contains(probe.seen, p => (p - new Vector3(1f, 2f, 3f)).magnitude > 0.001f);
			Assert.Equal(CameraShake.On, shake.activeState);

			// 0.2 more seconds pass the 3 second mark, and the state returns to Off by itself.
			Host.Run(0.2f);
			Assert.Equal(CameraShake.Off, shake.activeState);
			probe.seen.Clear();
			Frames(2);
			// Once the shake is over, every probed frame finds the camera exactly at rest.
			Assert.All(probe.seen, p => Assert.Equal(new Vector3(1f, 2f, 3f), p));
		}

		[Fact]
		public void ColliderStateFollowsWhatEntersAndLeavesItsTrigger()
		{
			GameObject room = Make("Room");
			BoxCollider box = room.AddComponent<BoxCollider>();
			box.isTrigger = true;
			// A 4 unit trigger box around the origin; the player starts at x = 10, outside it.
			box.size = new Vector3(4f, 4f, 4f);
			MQStateCollider state = room.AddComponent<MQStateCollider>();
			GameObject player = Make("Player", null, new Vector3(10f, 0f, 0f));
			player.AddComponent<CharacterController>();
			Frames(2);
			Assert.Equal(MQStateColliderState.NotInside, state.activeState);
			// The component moves its object onto the Trigger Collider layer.
			Assert.Equal(LayerMask.NameToLayer("Trigger Collider"), room.layer);

			// The player's CharacterController entering the box makes the state Inside, and
			// leaving it makes the state NotInside.
			player.transform.position = Vector3.zero;
			Frames(3);
			Assert.Equal(MQStateColliderState.Inside, state.activeState);

			player.transform.position = new Vector3(10f, 0f, 0f);
			Frames(3);
			Assert.Equal(MQStateColliderState.NotInside, state.activeState);
		}

		[Fact]
		public void SetGlobalTimeSkipsTheClockToItsTargetAndFinishes()
		{
			MQGlobalTime clock = Make("Clock").AddComponent<MQGlobalTime>();
			clock.SetTime(new MQTime { Day = 1, Hour = 8 });
			MQStateSetGlobalTime skip = Make("Skip").AddComponent<MQStateSetGlobalTime>();
			skip._targetTime = new MQTime { Day = 1, Hour = 9, Minute = 30 };
			// The skip covers 1.5 hours of game time, and a speed this high finishes it within the
			// 2 seconds run.
			skip._transitionSpeed = 100000f;
			Frames(1);

			skip.activeState = MQStateSetGlobalTime_State.Started;
			Host.Run(2f);

			Assert.Equal(MQStateSetGlobalTime_State.Finished, skip.activeState);
			Assert.Equal(9, MQGlobalTime.GlobalTime.Hour);
			Assert.Equal(30, MQGlobalTime.GlobalTime.Minute);
			// When the skip finishes, the clock's _timeScale is 0.
			Assert.Equal(0f, clock._timeScale);
		}

		[Fact]
		public void TimerReachesItsLimitAndItsObserversHearIt()
		{
			TTTimer timer = Make("Timer").AddComponent<TTTimer>();
			Listener listener = Make("Listener").AddComponent<Listener>();
			timer.limit = 1f;
			// The observer is registered only for AtLimit, so the change to Incrementing is never
			// heard.
			timer.RegisterObserver(TimerState.AtLimit, listener.Hear<TimerState>);
			Frames(1);

			timer.activeState = TimerState.Incrementing;
			// 0.9 seconds is short of the 1 second limit; 0.2 more passes it, and AtLimit is heard
			// once.
			Host.Run(0.9f);
			Assert.Empty(listener.heard);
			Host.Run(0.2f);
			Assert.Equal(new object[] { TimerState.AtLimit }, listener.heard);
			Assert.Equal(TimerState.AtLimit, timer.activeState);
		}

		/// <summary>
		/// Records the main camera's position in every LateUpdate; the shake test reads and clears
		/// seen.
		/// </summary>
		public class CameraProbe : MonoBehaviour
		{
			public readonly List<Vector3> seen = new List<Vector3>();
			void LateUpdate() { seen.Add(Camera.main.transform.position); }
		}
	}
}
