/*
 * Checks that the default notification center calls an observer component's handler method by its
 * name, either with a data table or with no argument. It also checks that delivery stops once the
 * observer is removed. The test posts to both handlers and checks the recorded state. It then
 * removes the observer and posts new values to show that nothing changes.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class NotificationCenterTests
{
	class Observer : MonoBehaviour
	{
		public string received;
		public int plainCalls;
		void OnDataNotification(NotificationCenter.Notification notification) { received = (string)notification.data["id"]; }
		void OnPlainNotification() { plainCalls++; }
	}

	[Fact]
	public void HandlersGetTheDataUntilTheObserverIsRemoved()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			Observer observer = new GameObject("observer").AddComponent<Observer>();
			NotificationCenter center = NotificationCenter.defaultCenter;
			center.AddObserver(observer, "OnDataNotification");
			center.AddObserver(observer, "OnPlainNotification");
			center.PostNotification(observer, "OnDataNotification", new Hashtable { { "id", "42" } });
			center.PostNotification(observer, "OnPlainNotification");
			Assert.Equal("42", observer.received);
			Assert.Equal(1, observer.plainCalls);

			// The call passes no handler name, and afterwards neither handler is called.
			center.RemoveObserver(observer);
			center.PostNotification(observer, "OnDataNotification", new Hashtable { { "id", "43" } });
			center.PostNotification(observer, "OnPlainNotification");
			Assert.Equal("42", observer.received);
			Assert.Equal(1, observer.plainCalls);
		}
	}
}
