using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named notifications between components. A notification calls the method of that name, with no
/// argument, on the GameObject of every observer registered for it. The center lives on its own
/// object, kept across scenes.
/// </summary>
public class NotificationCenter : MonoBehaviour
{
	private static NotificationCenter defaultCenter;
	// The frame in which the app quits: the teardown's OnDestroy calls must not build a new center.
	private static int quitFrame = -1;

	private readonly Dictionary<string, List<Component>> notifications = new Dictionary<string, List<Component>>();

	/// <summary>
	/// Created on first use; null only while the app is quitting.
	/// </summary>
	public static NotificationCenter DefaultCenter
	{
		get
		{
			if (defaultCenter == null && quitFrame != Time.frameCount)
			{
				GameObject go = new GameObject("Default Notification Center");
				defaultCenter = go.AddComponent<NotificationCenter>();
				DontDestroyOnLoad(go);
			}
			return defaultCenter;
		}
	}

	/// <summary>
	/// An observer is registered once per name however often it is added.
	/// </summary>
	public void AddObserver(Component observer, string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}

		List<Component> observers;
		if (!notifications.TryGetValue(name, out observers))
		{
			observers = new List<Component>();
			notifications[name] = observers;
		}
		if (!observers.Contains(observer))
		{
			observers.Add(observer);
		}
	}

	public void RemoveObserver(Component observer, string name)
	{
		List<Component> observers;
		if (notifications.TryGetValue(name, out observers))
		{
			observers.Remove(observer);
		}
	}

	/// <summary>
	/// Observers destroyed since they registered are dropped. The list is copied first, so a
	/// handler may add or remove observers.
	/// </summary>
	public void PostNotification(Component sender, string name)
	{
		List<Component> observers;
		if (!notifications.TryGetValue(name, out observers))
		{
			return;
		}

		observers.RemoveAll(observer => observer == null);
		foreach (Component observer in observers.ToArray())
		{
			if (observer != null)
			{
				observer.gameObject.SendMessage(name, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnApplicationQuit()
	{
		quitFrame = Time.frameCount;
	}
}
