/*
 * Generic base that gives each subclass T one shared instance. The instance is set either by the
 * first object whose Awake runs or lazily by Instance searching the scene. AwakeSingleton runs on
 * whichever object becomes the instance.
 */
using UnityEngine;

public abstract class	MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	[SerializeField]
	private static T m_Instance;

	// -----------------------------------
	// Singleton pattern
	// -----------------------------------
	
	public static T		Instance
	{
		get { 
			if( m_Instance == null )
			{
				// When no object of type T exists, Instance returns null and searches again on the
				// next access.
				m_Instance = FindObjectOfType( typeof(T) ) as T;
				if( m_Instance == null )
				{
					return null;
				}
				else
				{
					m_Instance.AwakeSingleton();
				}
			}
			
			return m_Instance;
		}
	}
	
	void	Awake()
	{
		if( m_Instance == null )
		{
			m_Instance = this as T;
			m_Instance.AwakeSingleton();
		}
	}
	
	// overwrite this to init singleton object
	protected virtual void	AwakeSingleton()
	{
	}
	
	// -----------------------------------
	// Overwritable Object Functions
	// -----------------------------------
	
	protected virtual void	OnApplicationQuit(){}
	protected virtual void	OnSetInstanceSingleton(){}
	
	// -----------------------------------
	// MonoBehaviour object Functions
	// -----------------------------------
	protected void	OnEnable()
	{
		// Once the instance is set, its Awake does nothing, so this only forces the lookup.
		Instance.Awake();
    }
}
