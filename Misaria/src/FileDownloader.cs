/*
 * Loads a file's bytes in one of three ways (straight from disk, through Unity's WWW in a
 * coroutine, or through a WebClient into a temporary file) and reports the outcome through the
 * StateChanged event. LoadFile resets the per-request state and calls FetchFile, which picks disk
 * or web. The WebClient handlers only record a result code in m_iTriggerWebclientResult. Update
 * then acts on that code: it waits for the temp file to unlock, checks size and MD5, and either
 * raises StateChanged or schedules a retry. Clear cancels the client and deletes the temp file, so
 * every finished or retried attempt discards the downloaded file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;


public class FileDownloader : MonoBehaviour
{
	public enum EnState
	{
		NONE = 0,
		LOADING = 1,
		FAILED = 2,
		DONE = 3
	}

	private FileDownloader.EnState m_eState;

	private bool m_bAutoDestroy;

	private bool m_bNeedWWW;

	private object m_UserData;

	private int m_UserTag;

	private float m_fProgress;

	private bool m_bWriteToFile;

	/// <summary>
	/// Content-Length from the response headers; 0 means unknown, which makes Update skip the size
	/// check.
	/// </summary>
	private long m_SizeDestFile;

	/// <summary>
	/// Retries left; LoadFile sets 2, so the web path makes at most three attempts in total.
	/// </summary>
	private int m_iRetry;

	private int m_iSpecialErrorCode;

	private WebClient m_webClient;

	/// <summary>
	/// Set by Clear and cleared at each web start; it stops the WWW coroutine and the stream-copy
	/// loop.
	/// </summary>
	private bool m_bCancel;

	/// <summary>
	/// A non-empty value selects the WebClient path in StartFetchFileFromWeb; Clear empties it
	/// after deleting the file.
	/// </summary>
	private string m_strTmpFile = string.Empty;

	private string m_strFile = string.Empty;

	/// <summary>
	/// -1 means no result is pending, 0 means failure and 1 means success; the WebClient handlers
	/// write it and Update consumes it.
	/// </summary>
	private int m_iTriggerWebclientResult = -1;

	private string m_strPrintErr = string.Empty;

	private string m_strMd5 = string.Empty;

	/// <summary>
	/// Seconds Update keeps waiting for the temp file to unlock after a success; completion sets
	/// 3.5 and Clear sets -1.
	/// </summary>
	private float m_fWaitForUnlock = -1f;

	/// <summary>
	/// Time.time at which a scheduled retry starts; -1 means none is pending.
	/// </summary>
	private float m_fRetryStartTimeout = -1f;

	public event FileDownloader.DlgStateChanged StateChanged;

	public FileDownloader.EnState State
	{
		get
		{
			return this.m_eState;
		}
	}

	public int SpecialErrorCode
	{
		get
		{
			return this.m_iSpecialErrorCode;
		}
	}

	public object UserData
	{
		get
		{
			return this.m_UserData;
		}
		set
		{
			this.m_UserData = value;
		}
	}

	public int UserTag
	{
		get
		{
			return this.m_UserTag;
		}
		set
		{
			this.m_UserTag = value;
		}
	}

	public bool WriteToFile
	{
		get
		{
			return this.m_bWriteToFile;
		}
		set
		{
			this.m_bWriteToFile = value;
		}
	}

	public string TmpFile
	{
		get
		{
			return this.m_strTmpFile;
		}
	}

	public bool IsDone
	{
		get
		{
			return this.m_eState == FileDownloader.EnState.DONE;
		}
	}

	public float Progress
	{
		get
		{
			return this.m_fProgress;
		}
	}

	public bool AutoDestroy
	{
		get
		{
			return this.m_bAutoDestroy;
		}
		set
		{
			this.m_bAutoDestroy = value;
		}
	}

	public bool NeedWWW
	{
		get
		{
			return this.m_bNeedWWW;
		}
		set
		{
			this.m_bNeedWWW = value;
		}
	}

	public bool IsBusy
	{
		get
		{
			return this.m_eState == FileDownloader.EnState.LOADING;
		}
	}

	public string ExpectedMd5
	{
		set
		{
			this.m_strMd5 = value;
		}
	}

	/// <summary>
	/// The retry count is reset here, but m_bCancel is left alone, because StartFetchFileFromWeb
	/// clears it on each web start.
	/// </summary>
	public void LoadFile(string strFile)
	{
		this.m_strTmpFile = string.Empty;
		this.m_iTriggerWebclientResult = -1;
		this.m_strPrintErr = string.Empty;
		this.m_iRetry = 2;
		this.m_eState = FileDownloader.EnState.LOADING;
		this.m_webClient = null;
		this.FetchFile(strFile);
	}

	private void FetchFile(string strFile)
	{
		// The disk path needs WWW not to be forced, plus either a non-playing editor or permission
		// from App. Even then it is taken only when CAT_URL_TEST is empty; otherwise control falls
		// through to the web path. On this path StateChanged fires synchronously, inside the
		// LoadFile call.
		if (!this.m_bNeedWWW && ((Application.isEditor && !Application.isPlaying) || App.CanUseLocalFilesystem(!App.IsFileFromUserspace(strFile))))
		{
			if (App.CAT_URL_TEST == string.Empty)
			{
				try
				{
					Debug.Log(string.Format("fetch file from disc '{0}'", strFile));
					byte[] bytes = FileHelper.ReadFileData(strFile);
					this.m_eState = FileDownloader.EnState.DONE;
					if (this.StateChanged != null)
					{
						this.StateChanged(bytes, null, this);
					}
				}
				catch (Exception ex)
				{
					this.m_eState = FileDownloader.EnState.FAILED;
					Debug.LogWarning("error loading file: " + ex.ToString());
					if (this.StateChanged != null)
					{
						this.StateChanged(null, null, this);
					}
				}
				if (this.m_bAutoDestroy)
				{
					UnityEngine.Object.Destroy(this, 2f);
				}
				return;
			}
		}
		this.StartFetchFileFromWeb(strFile);
	}

	private void StartFetchFileFromWeb(string strFile)
	{
		this.m_strFile = strFile;
		Debug.Log(string.Format("fetch file '{0}'", strFile));
		this.m_strTmpFile = string.Empty;
		this.m_bCancel = false;
		if (this.m_bWriteToFile && strFile.StartsWith("http://"))
		{
			FileHelper.CreateDirectory(App.FormURI(string.Empty, App.EnLocation.TMP));
			uint uCounter = 0u;
			string strTmpFile;
			do
			{
				// The name is the URL hash as uint plus a counter, raised until no such file
				// exists. For example, hash 100 tries file_100.tmp, then file_101.tmp. The uint
				// addition wraps instead of throwing.
				strTmpFile = App.FormURI(string.Format("file_{0}.tmp", (uint)strFile.GetHashCode() + uCounter), App.EnLocation.TMP);
				uCounter += 1u;
			}
			while (FileHelper.DoesFileExist(strTmpFile));
			this.m_strTmpFile = strTmpFile;
		}
		if (this.m_strTmpFile != string.Empty)
		{
			this.LoadByWebClient(strFile);
		}
		else
		{
			base.StartCoroutine(this.CoLoadResource(strFile));
		}
	}

	private void LoadByWebClient(string uri)
	{
		Debug.Log("load file via platform impl to: " + this.m_strTmpFile);
		try
		{
			this.m_webClient = new WebClient();
			this.m_webClient.DownloadFileCompleted += this.OnWebClientFileCompleted;
			this.m_webClient.DownloadProgressChanged += this.OnWebClientFileProgressChanged;
			this.m_webClient.DownloadFileAsync(new Uri(uri), this.m_strTmpFile);
		}
		catch (Exception ex)
		{
			Debug.LogWarning("error loading file: " + ex.ToString());
			this.m_eState = FileDownloader.EnState.FAILED;
			if (this.StateChanged != null)
			{
				this.StateChanged(null, null, this);
			}
			if (this.m_bAutoDestroy)
			{
				UnityEngine.Object.Destroy(this, 1f);
			}
		}
	}

	/// <summary>
	/// Copies the response stream to the temp file in 16 KB chunks and records the result code for
	/// Update. The cancel check runs after each read and before the write, so the chunk just read
	/// is dropped. Errors in the finally block's Close calls are swallowed.
	/// </summary>
	private void OpenReadCallback(object sender, OpenReadCompletedEventArgs e)
	{
		this.m_fProgress = 0f;
		BinaryWriter binaryWriter = null;
		bool bCanceled = false;
		try
		{
			binaryWriter = new BinaryWriter(File.Open(this.m_strTmpFile, FileMode.Create));
			byte[] buffer = new byte[16384];
			for (;;)
			{
				int iBytesRead = e.Result.Read(buffer, 0, buffer.Length);
				if (iBytesRead == 0)
				{
					break;
				}
				if (e.Cancelled || e.Error != null || this.m_webClient == null || this.m_bCancel)
				{
					this.m_strPrintErr = "download canceled!";
					bCanceled = true;
					break;
				}
				binaryWriter.Write(buffer, 0, iBytesRead);
				if (this.m_SizeDestFile > 0L)
				{
					// Progress is the written length over the expected size; for example, 8192 of
					// 16384 bytes gives 0.5.
					this.m_fProgress = (float)binaryWriter.BaseStream.Length / (float)this.m_SizeDestFile;
				}
			}
			if (bCanceled)
			{
				this.m_fProgress = 0f;
				this.m_iTriggerWebclientResult = 0;
			}
			else
			{
				this.m_fProgress = 1f;
				this.m_iTriggerWebclientResult = 1;
			}
		}
		catch (Exception ex)
		{
			this.m_strPrintErr = ex.Message;
			this.m_fProgress = 0f;
			this.m_iTriggerWebclientResult = 0;
		}
		finally
		{
			try
			{
				if (binaryWriter != null)
				{
					binaryWriter.Close();
				}
				if (e.Result != null)
				{
					e.Result.Close();
				}
			}
			catch
			{
			}
		}
	}

	private void OnWebClientFileProgressChanged(object sender, DownloadProgressChangedEventArgs e)
	{
		// Ignored once a result is recorded or loading has stopped. ProgressPercentage 0 to 100
		// maps to 0 to 1.
		if (this.IsBusy && this.m_iTriggerWebclientResult == -1)
		{
			this.m_fProgress = (float)e.ProgressPercentage / 100f;
		}
	}

	private void OnWebClientFileCompleted(object sender, AsyncCompletedEventArgs e)
	{
		// Drops duplicate or stale completions so that Update sees only the first result.
		if (!this.IsBusy || this.m_iTriggerWebclientResult != -1)
		{
			return;
		}
		this.m_fWaitForUnlock = 3.5f;
		if (!e.Cancelled && e.Error == null)
		{
			this.m_SizeDestFile = 0L;
			try
			{
				// A missing or unparseable header leaves 0, which disables the size check.
				this.m_SizeDestFile = Convert.ToInt64(this.m_webClient.ResponseHeaders["Content-Length"]);
			}
			catch
			{
			}
			// The logged progress is the value before it is forced to 1 below.
			this.m_strPrintErr = string.Format(" -- Webclient download completed! progress: {0}, size_total: {1}", this.m_fProgress, this.m_SizeDestFile);
			this.m_fProgress = 1f;
			this.m_iTriggerWebclientResult = 1;
		}
		else
		{
			this.m_strPrintErr = "--- failed!";
			if (e.Cancelled)
			{
				this.m_strPrintErr = "Webclient canceled download!";
			}
			else if (e.Error != null)
			{
				this.m_strPrintErr = "Webclient error downloading! " + e.Error.Message;
			}
			this.m_fProgress = 0f;
			this.m_iTriggerWebclientResult = 0;
		}
	}

	private IEnumerator CoLoadResource(string path)
	{
		if (path.StartsWith("http://"))
		{
			path = path + (path.Contains("?") ? "&t=" : "?t=") + Environment.TickCount;
		}
		if (App.DEV_BUILD)
		{
			Debug.Log("-- www get from: " + path);
		}
		WWW www = null;
		www = new WWW(path);
		while (!www.isDone && www.error == null)
		{
			// Leaves without raising an event when loading has stopped or Clear has run.
			if (!this.IsBusy || this.m_bCancel)
			{
				yield break;
			}
			this.m_fProgress = www.progress;
			yield return new WaitForSeconds(0.001f);
		}
		if (this.IsBusy && !this.m_bCancel)
		{
			try
			{
				if (www.error == null && www.bytes != null)
				{
					this.m_eState = FileDownloader.EnState.DONE;
					if (this.StateChanged != null)
					{
						this.StateChanged(www.bytes, www, this);
					}
				}
				else
				{
					Debug.LogWarning("(www) error loading file: " + www.error + "\n" + path);
					this.m_eState = FileDownloader.EnState.FAILED;
					if (this.StateChanged != null)
					{
						this.StateChanged(null, www, this);
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogWarning("error loading file: " + ex.ToString());
				this.m_eState = FileDownloader.EnState.FAILED;
				if (this.StateChanged != null)
				{
					this.StateChanged(null, www, this);
				}
			}
		}
		else if (this.m_bCancel)
		{
			Debug.Log("www download canceled!");
			this.m_eState = FileDownloader.EnState.FAILED;
			if (this.StateChanged != null)
			{
				this.StateChanged(null, www, this);
			}
		}
		if (this.m_bAutoDestroy)
		{
			UnityEngine.Object.Destroy(this, 1f);
		}
		yield break;
	}

	private void OnDestroy()
	{
		// The handler is dropped before Clear so that no callback fires during teardown.
		this.StateChanged = null;
		this.m_eState = FileDownloader.EnState.NONE;
		this.Clear();
	}

	private void Update()
	{
		if (this.m_iTriggerWebclientResult != -1)
		{
			this.m_fWaitForUnlock -= Time.deltaTime;
			// Goes ahead at once on failure; on success it waits until the file unlocks or the
			// grace time runs out.
			if (this.m_iTriggerWebclientResult == 0 || !FileHelper.IsFileLocked(this.m_strTmpFile) || this.m_fWaitForUnlock < 0f)
			{
				if (this.m_strPrintErr != string.Empty)
				{
					Debug.Log(this.m_strPrintErr);
					this.m_strPrintErr = string.Empty;
				}
				// A success whose file is still locked after the grace period counts as a failure.
				if (this.m_iTriggerWebclientResult == 1 && this.m_fWaitForUnlock < 0f && FileHelper.IsFileLocked(this.m_strTmpFile))
				{
					Debug.LogWarning("downloaded file is still locked!");
					this.m_iTriggerWebclientResult = 0;
				}
				if (this.m_iTriggerWebclientResult == 1 && this.m_SizeDestFile != 0L && this.m_SizeDestFile != FileHelper.GetFileSize(this.m_strTmpFile))
				{
					Debug.LogWarning(string.Format("file size does not match! download not completed! {0} from {1}", FileHelper.GetFileSize(this.m_strTmpFile), this.m_SizeDestFile));
					this.m_iTriggerWebclientResult = 0;
				}
				if (this.m_iTriggerWebclientResult == 1 && this.m_strMd5 != string.Empty)
				{
					Debug.Log("perform md5 check for downloaded file of: " + this.m_strFile);
					string md5HashForFile = Helper.GetMd5HashForFile(this.m_strTmpFile);
					if (md5HashForFile != this.m_strMd5)
					{
						Debug.LogWarning(string.Format("md5 check after download indicated an error in downloaded file {2}! \ncur: {0}\nexp: {1}", md5HashForFile, this.m_strMd5, this.m_strTmpFile));
						this.m_iTriggerWebclientResult = 0;
					}
				}
				if (this.m_iTriggerWebclientResult != 0)
				{
					this.m_eState = FileDownloader.EnState.DONE;
				}
				else
				{
					// While retries remain, the state stays LOADING and no event is raised. Clear
					// deletes the partial file and resets the result code, and the restart happens
					// at the bottom of Update three seconds later.
					if (this.m_iRetry > 0)
					{
						Debug.Log("retry...");
						this.m_eState = FileDownloader.EnState.LOADING;
						this.m_fRetryStartTimeout = Time.time + 3f;
						this.Clear();
						return;
					}
					this.m_eState = FileDownloader.EnState.FAILED;
				}
				this.m_iTriggerWebclientResult = -1;
				// On the WebClient path the event carries no bytes, so a handler must read TmpFile
				// during the call, because Clear deletes that file right after.
				if (this.StateChanged != null)
				{
					this.StateChanged(null, null, this);
				}
				if (this.m_bAutoDestroy)
				{
					UnityEngine.Object.Destroy(this, 1f);
				}
				// After the event, handlers are removed and the state returns to NONE, so IsDone
				// is true only while the handler runs.
				this.StateChanged = null;
				this.m_eState = FileDownloader.EnState.NONE;
				this.Clear();
			}
		}
		// Uses one retry and restarts the web path, which picks a fresh temp file name.
		if (this.m_iRetry > 0 && this.m_fRetryStartTimeout > 0f && Time.time > this.m_fRetryStartTimeout)
		{
			Debug.Log("start download retry for file: " + this.m_strFile);
			this.m_iRetry--;
			this.m_fRetryStartTimeout = -1f;
			this.StartFetchFileFromWeb(this.m_strFile);
		}
	}

	private void Clear()
	{
		this.m_strPrintErr = string.Empty;
		this.m_iTriggerWebclientResult = -1;
		this.m_fWaitForUnlock = -1f;
		// Setting the cancel flag here also stops a running WWW coroutine.
		this.m_bCancel = true;
		this.m_iSpecialErrorCode = 0;
		if (this.m_webClient != null)
		{
			this.m_webClient.CancelAsync();
			this.m_webClient = null;
		}
		if (this.m_strTmpFile != string.Empty && FileHelper.DoesFileExist(this.m_strTmpFile))
		{
			if (FileHelper.IsFileLocked(this.m_strTmpFile))
			{
				// Blocks the main thread for 250 ms once if the file is locked, then deletes the
				// file either way.
				Thread.Sleep(250);
			}
			FileHelper.DeleteFile(this.m_strTmpFile);
			this.m_strTmpFile = string.Empty;
		}
	}

	public static void ClearPersistentDownloads()
	{
	}

	public void PrintState()
	{
		Debug.Log("print download state: ");
		Debug.Log("m_eState: " + this.m_eState);
		Debug.Log("m_fProgress: " + this.m_fProgress);
		Debug.Log("m_iTriggerWebclientResult: " + this.m_iTriggerWebclientResult);
		Debug.Log("m_strTmpFile: " + this.m_strTmpFile);
		Debug.Log("m_SizeDestFile: " + this.m_SizeDestFile);
		Debug.Log("m_bCancel: " + this.m_bCancel);
		Debug.Log("-----------------------------");
	}

	/// <summary>
	/// bytes is null on failure and on the WebClient path; www is non-null only from the coroutine
	/// path.
	/// </summary>
	public delegate void DlgStateChanged(byte[] bytes, WWW www, FileDownloader inst);
}
