/*
 * Checks the two event managers. The plain manager passes each event to observers registered for
 * that value and to observers registered for all values, and it skips an observer whose GameObject
 * was destroyed. The consumable manager stops passing an event on once an observer consumes it.
 */
using UnityEngine;
using Xunit;

namespace MidQuest.Tests
{
	public class EventTests : World
	{
		[Fact]
		public void ObserversHearTheirEventsAndDestroyedOnesAreDropped()
		{
			TTEventManager<LightState> events = new TTEventManager<LightState>();
			Listener onOnly = Make("A").AddComponent<Listener>();
			Listener all = Make("B").AddComponent<Listener>();
			Listener gone = Make("C").AddComponent<Listener>();
			events.RegisterObserver(LightState.On, onOnly.Hear<LightState>);
			events.RegisterAllObserver(all.Hear<LightState>);
			events.RegisterAllObserver(gone.Hear<LightState>);
			// gone is destroyed after it registers, so the manager must skip its all-events
			// callback; Assert.Empty shows the callback never ran.
			Object.DestroyImmediate(gone.gameObject);

			events.NotifyObserversOfEvent(LightState.Off);
			events.NotifyObserversOfEvent(LightState.On);

			// onOnly heard only On. all heard Off and then On, in the order they were sent.
			Assert.Equal(new object[] { LightState.On }, onOnly.heard);
			Assert.Equal(new object[] { LightState.Off, LightState.On }, all.heard);
			Assert.Empty(gone.heard);
		}

		[Fact]
		public void AConsumingObserverStopsTheRest()
		{
			TTConsumableEventManager<LightState> events = new TTConsumableEventManager<LightState>();
			Listener first = Make("A").AddComponent<Listener>();
			Listener second = Make("B").AddComponent<Listener>();
			first.consume = true;
			// Both observers wait on On. The assertions depend on first being notified before
			// second, in registration order.
			events.RegisterObserver(LightState.On, first.HearAndConsume<LightState>);
			events.RegisterObserver(LightState.On, second.HearAndConsume<LightState>);

			events.NotifyObserversOfEvent(LightState.On);
			Assert.Single(first.heard);
			Assert.Empty(second.heard);

			// Once first stops consuming, the next On reaches both: first has now heard two and
			// second one.
			first.consume = false;
			events.NotifyObserversOfEvent(LightState.On);
			Assert.Equal(2, first.heard.Count);
			Assert.Single(second.heard);
		}
	}
}
