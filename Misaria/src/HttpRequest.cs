/*
 * Runs one HTTP request through Unity's WWW, posting a form, inside a component whose State setter
 * raises StateChanged only when the value really changes. StartRequest cancels any pending
 * request, clears the old response, sets PENDING and starts the CoRequest coroutine. The coroutine
 * checks every 0.01 s until the download is done or has an error, or until the break flag is seen.
 * It then ends in CANCELED, FAILED or DONE, keeps the response text on success, and destroys the
 * component after a delay when AutoDestroy is set.
 */
using UnityEngine;
using System.Collections;

public class HttpRequest : MonoBehaviour
{
	public delegate void	DlgStateChanged( HttpRequest req );
	/// <summary>
	/// The order matters: HasFinalState counts every value after PENDING (FAILED, CANCELED, DONE)
	/// as final.
	/// </summary>
	public enum EnState { NONE, PENDING, FAILED, CANCELED, DONE };

	protected EnState		m_eState = EnState.NONE;
	protected bool			m_bBreak = false;
	protected bool 			m_bAutoDestroy = false;
	protected object		m_UserData = null;
	protected int			m_UserTag = 0;
	protected string		m_strResponeValue = string.Empty;
	protected IEnumerator	m_coRequest = null;
	
	public event DlgStateChanged	StateChanged;
	
	public bool	AutoDestroy
	{
		get{ return m_bAutoDestroy; }
		set{ m_bAutoDestroy = value; }
	}
	
	public int UserTag
	{
		get{ return m_UserTag; }
		set{ m_UserTag = value; }
	}
	
	public EnState State
	{
		get{ return m_eState; }
		// Handlers run synchronously inside this setter, so they also run inside the coroutine and
		// inside StopRequest.
		set{ if( m_eState != value ){ m_eState = value; if( StateChanged != null ) StateChanged(this); } }
	}
	
	public string ResponeValue
	{
		get{ return m_strResponeValue; }
	}
	
	public object UserData
	{
		get{ return m_UserData; }
		set{ m_UserData = value; }
	}
	
	public bool IsPending
	{
		get{ return m_eState == EnState.PENDING; }
	}
	
	public bool Failed
	{
		get{ return m_eState == EnState.FAILED; }
	}
	
	public bool Done
	{
		get{ return m_eState == EnState.DONE; }
	}
	
	public bool HasFinalState
	{
		get{ return m_eState > EnState.PENDING; }
	}
	
	public void	StopRequest()
	{
		if( IsPending == false )
			return;
		m_bBreak = true;
		// The coroutine runs on this thread, so it is stepped here until it has reacted to the
		// break (CANCELED, or its final state if the answer was already in); then the state resets
		// to NONE and the user data is dropped.
		while( IsPending == true && m_coRequest.MoveNext() )
		{
		}
		State = EnState.NONE;
		m_UserData = null;
	}
	
	public void	StartRequest( string strAddy, WWWForm form )
	{
		if( IsPending == true )
		{
			StopRequest();
		}
		
		m_bBreak = false;
		m_strResponeValue = string.Empty;
		State = EnState.PENDING;
		Debug.Log( "start request to: " + strAddy );
		m_coRequest = CoRequest( strAddy, form );
		// StartCoroutine runs the coroutine up to its first yield at once, so the WWW object
		// already exists when this returns.
		StartCoroutine( m_coRequest );
	}

	IEnumerator CoRequest( string addy, WWWForm form )
	{
		WWW	www = new WWW( addy, form );
		
		while( www.isDone == false && www.error == null )
		{
			if( m_bBreak == true )
			{
				m_bBreak = false;
				State = EnState.CANCELED;
				if( m_bAutoDestroy == true ) 
					Destroy( this, 2.0f );
				yield break;
			}
			yield return( new WaitForSeconds( 0.01f ) );
		}
		
		if( www.error != null )
		{
			Debug.LogWarning( "error while query: " + www.error );
			State = EnState.FAILED;
		}
		else
		{
			m_strResponeValue = www.text;
			Debug.Log( "request done!" );
			State = EnState.DONE;
		}

		if( m_bAutoDestroy == true ) 
			Destroy( this, 1.0f );
		// This is cleared only after State is set, so StateChanged handlers can still read
		// UserData.
		m_UserData = null;
	}
}
