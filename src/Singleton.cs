using UnityEngine;

/// <summary>
/// One shared instance of T: the one in the scene, or else one made on a new object that is kept
/// across levels.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so it is looked up again.
			if(_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if(_instance == null)
				{
					GameObject singletonObject = new GameObject(typeof(T).Name);
					_instance = singletonObject.AddComponent<T>();
					DontDestroyOnLoad(singletonObject);
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Keeps a singleton placed in the scene (the popup manager) across levels too.
	/// </summary>
	protected virtual void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
}
