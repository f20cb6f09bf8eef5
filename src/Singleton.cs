/*
 * Finds the instance lazily with Resources.FindObjectsOfTypeAll, which also returns inactive
 * objects, caches the first one found, and clears the cache when that instance is destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				Object[] found = Resources.FindObjectsOfTypeAll(typeof(T));
				instance = found.Length > 0 ? (T)found[0] : null;
			}
			return instance;
		}
	}

	public virtual void OnDestroy()
	{
		if (instance == (Object)this)
		{
			instance = null;
		}
	}
}
