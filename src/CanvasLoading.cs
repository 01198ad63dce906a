using UnityEngine;

/// <summary>
/// The loading overlay of the Resources prefab "Prefab/CanvasLoading". It covers the screen while
/// a sign-in, purchase or share runs, until that flow calls SelfDestroy.
/// </summary>
public class CanvasLoading : MonoBehaviour
{
	public static CanvasLoading instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Removes the overlay shown last; does nothing when there is none.
	/// </summary>
	public static void SelfDestroy()
	{
		if (instance)
		{
			Destroy(instance.gameObject);
		}
		instance = null;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
