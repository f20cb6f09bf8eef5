/*
 * When no instance is found, creates one by calling a public static Create method on T with no
 * arguments, or else adds T to a new GameObject named after T, and keeps it across scene loads.
 */
using UnityEngine;
using System.Reflection;

public class SingletonAuto<T> : Singleton<T> where T : MonoBehaviour
{
	public static new T Instance
	{
		get
		{
			if (Singleton<T>.Instance == null)
			{
				MethodInfo create = typeof(T).GetMethod("Create", BindingFlags.Public | BindingFlags.Static);
				instance = create != null ? (T)create.Invoke(null, null) : new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}
