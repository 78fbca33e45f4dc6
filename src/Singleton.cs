/*
 * Finds the scene object of type T on first access of Instance and caches it; with none, logs a
 * warning, returns null and searches again next time.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	//Component Instance
	protected static T instance;

	//Instance Property with Lazy Instantiation
	public static T Instance
	{
		get
		{
			if(instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));

				if (instance == null)
				{
					Debug.LogWarning("An instance of " + typeof(T) + " is needed in the scene, but there is none.");
				}
			}

			return instance;
		}
	}
}
