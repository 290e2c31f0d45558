/// <summary>
/// Implements a frame-driven timer that calls Elapsed once its accumulated time exceeds Interval.
/// Every constructor registers the timer in RyGUImanager's Timers list, and Destroy removes it and
/// drops the handlers. Update adds deltaTime only while the timer is enabled. The comparison is
/// strictly greater, so with Interval 1 and steps of 0.5 it fires on the third step, at 1.5.
/// AutoReset restarts from zero and discards the overshoot; otherwise Stop disables the timer.
/// </summary>
public class RyTimer
{		
	public delegate void 		ElapsedEventDelegate();
	private float					m_CurrentTime;
	private float					m_Interval = 1;  
	private bool					m_AutoReset;
	private bool					m_Enabled;
	
	public event ElapsedEventDelegate Elapsed;
		
	public RyTimer()
	{
		MonoSingleton<RyGUImanager>.Instance.Timers.Add(this);
	}
	
	public RyTimer(float interval)
	{
		m_Interval = interval;
		MonoSingleton<RyGUImanager>.Instance.Timers.Add(this);
	}
	
	public RyTimer(ElapsedEventDelegate task, float interval) 
	{
		Elapsed 	= task;
		m_Interval 	= interval;
		MonoSingleton<RyGUImanager>.Instance.Timers.Add(this);
	}

	public float Interval {
		get { return m_Interval;}
		set { m_Interval = value;}
	}
	
	public bool AutoReset {
		get { return m_AutoReset;}
		set { m_AutoReset = value;}
	}
	
	public bool Enabled {
		get { return m_Enabled;}
		set { m_Enabled = value;}
	}
	
	public void Update(float deltaTime) 
	{
		if (m_Enabled) 
		{
			m_CurrentTime += deltaTime; 
			if(m_CurrentTime > m_Interval)
			{
				if(Elapsed !=null)
					Elapsed();
				
				if(m_AutoReset)
				{
					m_CurrentTime = 0;
				}
				else
				{
					Stop();
				}
			}
		}
	}
	
	public void Start() 
	{
		m_Enabled = true;
	}
	
	public void Restart() 
	{
		m_CurrentTime = 0;
		m_Enabled = true;
	}
	
	public void Stop() 
	{
		m_Enabled = false;
		m_CurrentTime = 0;
	}
	
	public void Pause() 
	{
		m_Enabled = false;
	}
	
	public void Reset() 
	{
		m_CurrentTime = 0;
	}
	
	public void Destroy() 
	{
		MonoSingleton<RyGUImanager>.Instance.Timers.Remove(this);
		Elapsed = null;
	}
}
