using UnityEngine;

/// <summary>
/// Base for game components: holds the App and GUI root passed to SetApp and SetGUI, offers empty
/// lifecycle hooks to override, and Get&lt;T&gt; reaches other components through the App,
/// returning null until SetApp is called.
/// </summary>
public class MainComponent : MonoBehaviour
{
	protected App 		m_App 	= null;
	protected GameObject m_GUI 	= null;

	public void SetApp(App a) 
	{ 
		m_App = a; 
	}
	public void SetGUI(GameObject g) 
	{ 
		m_GUI = g; 
	}

	public virtual void Init()
	{

	}

	public virtual void LateInit()
	{

	}

	public virtual void Reset() 
	{ 
	
	}

	public virtual void LevelLoaded()
	{

	}

	public T Get<T>() where T : MainComponent
	{
		if(!m_App)
		{
			return null;
		}
		return m_App.Get<T>();
	}
}
