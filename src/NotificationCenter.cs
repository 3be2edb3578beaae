using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Posts named notifications to the components observing that name. Each observer's handler of the
/// same name is called by SendMessage, with the Notification as its one argument or with none.
/// </summary>
public class NotificationCenter : MonoBehaviour
{
	private static NotificationCenter mDefaultCenter = null;
	private Dictionary<string, List<Component>> mObservers = new Dictionary<string, List<Component>>();

	public class Notification
	{
		public Component sender;
		public string name;
		public Hashtable data;

		public Notification(Component sender, string name, Hashtable data)
		{
			this.sender = sender;
			this.name = name;
			this.data = data;
		}
	}

	public static NotificationCenter defaultCenter
	{
		get
		{
			if (mDefaultCenter == null)
			{
				GameObject go = new GameObject("Default Notification Center");
				DontDestroyOnLoad(go);
				mDefaultCenter = go.AddComponent<NotificationCenter>();
			}
			return mDefaultCenter;
		}
	}

	void Awake()
	{
		if (mDefaultCenter == null)
		{
			mDefaultCenter = this;
		}
	}

	public void AddObserver(Component observer, string name)
	{
		List<Component> list;
		if (!mObservers.TryGetValue(name, out list))
		{
			list = new List<Component>();
			mObservers[name] = list;
		}
		if (!list.Contains(observer))
		{
			list.Add(observer);
		}
	}

	/// <summary>
	/// Removes the observer from every name it observes.
	/// </summary>
	public void RemoveObserver(Component observer)
	{
		foreach (List<Component> list in mObservers.Values)
		{
			list.Remove(observer);
		}
	}

	public void PostNotification(Component sender, string name)
	{
		PostNotification(sender, name, null);
	}

	public void PostNotification(Component sender, string name, Hashtable data)
	{
		List<Component> list;
		if (!mObservers.TryGetValue(name, out list))
		{
			return;
		}
		Notification notification = new Notification(sender, name, data);
		// Observers destroyed without removing themselves are dropped here.
		list.RemoveAll(observer => observer == null);
		foreach (Component observer in list.ToArray())
		{
			observer.SendMessage(name, notification, SendMessageOptions.DontRequireReceiver);
		}
	}
}
