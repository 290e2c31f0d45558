/*
 * Tests the viewer's file downloader, HTTP requests, developer log and desktop touch keyboard
 * against real files and a local HTTP server. Each test runs with persistentDataPath set to a
 * fresh temp folder and Console output redirected into m_Log. Dispose quits the app, runs one
 * frame so quit handling takes place, resets the engine and restores every static these tests
 * change. Server answers on a background thread with scripted responses built by Http and records
 * each request it serves. Pump runs frames with a short sleep in each, so real network time passes
 * while the frames advance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>FileDownloader, HttpRequest, DevLogger and the desktop side of the touch keyboard.</summary>
	public class ServicesTests : IDisposable
	{
		readonly string m_Dir = ViewerHost.TempDir();
		readonly StringWriter m_Log = new StringWriter();
		readonly TextWriter m_OldOut = Console.Out;
		/// <summary>
		/// The console writer and repository address are saved so Dispose can put them back for
		/// later tests.
		/// </summary>
		readonly string m_OldRepository = App.REPOSITORY_DEV;

		public ServicesTests()
		{
			Application.persistentDataPath = m_Dir;
			// TextWriter.Synchronized makes every write to m_Log take a lock, so writes coming
			// from other threads do not interleave inside the writer.
			Console.SetOut(TextWriter.Synchronized(m_Log));
		}

		public void Dispose()
		{
			// Quit followed by one frame lets the app run its quit handling, such as the log line
			// " - APP QUIT! -", before the engine is reset.
			Application.Quit();
			Engine.RunFrame();
			Engine.Reset();
			Console.SetOut(m_OldOut);
			Application.persistentDataPath = null;
			Application.dataPath = null;
			App.DEV_BUILD = false;
			App.REPOSITORY_DEV = m_OldRepository;
		}

		/// <summary>A web server on a free loopback port: answers each request with the next canned
		/// response (the last one repeats) and stops itself after 30 s.</summary>
		sealed class Server : IDisposable
		{
			/// <summary>
			/// Port 0 lets the system choose a free port. Url reads the chosen port back from
			/// LocalEndpoint.
			/// </summary>
			readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
			readonly string[] m_Responses;
			public readonly List<string> Requests = new List<string>();
			/// <summary>Each answer waits until this is set (it starts set).</summary>
			public readonly ManualResetEvent Gate = new ManualResetEvent(true);

			public Server(params string[] responses)
			{
				m_Responses = responses;
				m_Listener.Start();
				// A background thread does not keep the test process alive if the server loop is
				// still running.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port + "/"; } }

			void Serve()
			{
				DateTime end = DateTime.Now.AddSeconds(30);
				try
				{
					while (DateTime.Now < end)
					{
						// Polling Pending with a short sleep, instead of blocking in
						// AcceptTcpClient, lets the loop notice the 30 s deadline.
						if (!m_Listener.Pending()) { Thread.Sleep(2); continue; }
						using (TcpClient c = m_Listener.AcceptTcpClient())
						{
							NetworkStream s = c.GetStream();
							s.ReadTimeout = 5000;
							string req = ReadRequest(s);
							// The server waits up to 10 s for the gate. After that it answers
							// anyway, so a gate that is never set cannot hang the server.
							Gate.WaitOne(10000);
							string resp;
							// The request is recorded only after the gate opens, so held requests
							// do not show in Requests yet. The index is the smaller of count and
							// length, minus one. With two responses, the third request gets index
							// 1, so the last response repeats.
							lock (Requests) { Requests.Add(req); resp = m_Responses[Math.Min(Requests.Count, m_Responses.Length) - 1]; }
							byte[] b = Encoding.UTF8.GetBytes(resp);
							s.Write(b, 0, b.Length);
						}
					}
				}
				catch (Exception) { }
				m_Listener.Stop();
			}

			/// <summary>
			/// Reads until the header block has ended and as many body bytes as Content-Length
			/// announces have arrived.
			/// </summary>
			static string ReadRequest(NetworkStream s)
			{
				MemoryStream ms = new MemoryStream();
				int head = -1, len = 0;
				byte[] buf = new byte[8192];
				// For example, 100 header bytes plus the blank line give head 104. With
				// Content-Length 20, reading goes on until the buffer holds 124 bytes.
				while (head < 0 || ms.Length < head + len)
				{
					int n = s.Read(buf, 0, buf.Length);
					// A closed connection ends the read with whatever has arrived.
					if (n <= 0) break;
					ms.Write(buf, 0, n);
					string text = Encoding.UTF8.GetString(ms.ToArray());
					if (head < 0 && (head = text.IndexOf("\r\n\r\n")) >= 0)
					{
						// Adds the four bytes of the blank line, so head is the offset where the
						// body starts.
						head += 4;
						Match m = Regex.Match(text, @"Content-Length: *(\d+)", RegexOptions.IgnoreCase);
						len = m.Success ? int.Parse(m.Groups[1].Value) : 0;
					}
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}

			public void Dispose() { m_Listener.Stop(); }
		}

		/// <summary>
		/// A non-negative length replaces the announced Content-Length. Http("200 OK", first 8
		/// bytes, 16) thus claims 16 bytes but sends 8, which makes a short download.
		/// </summary>
		static string Http(string status, string body, int length = -1)
		{
			return string.Format("HTTP/1.1 {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n{2}", status, length < 0 ? body.Length : length, body);
		}

		// Frames run at once, the web answers in real time: each frame waits a millisecond (bounded).
		static bool Pump(Func<bool> condition)
		{
			return ViewerHost.RunUntil(() => { Thread.Sleep(1); return condition(); }, 10000);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AppXmlIsReadFromBesideTheDataFolderOrReportedMissing(bool bPresent)
		{
			if (bPresent)
				File.Copy(Path.Combine(ViewerHost.Dir, "app.xml"), Path.Combine(m_Dir, "app.xml"));
			// With dataPath at m_Dir/Viewer_Data, app.xml is looked for one folder up, in m_Dir,
			// where the test copied it or left it missing.
			Application.dataPath = m_Dir + "/Viewer_Data";
			ViewerHost.Start();
			ViewerHost.Frames(2);
			string log = m_Log.ToString();
			Assert.Contains("fetch file from disc '" + m_Dir + "/Viewer_Data/../app.xml'", log);
			Assert.Equal(bPresent, log.Contains("reading app.xml..."));
			Assert.Equal(!bPresent, log.Contains("app.xml not found!"));
		}

		[Theory]
		[InlineData("file", "200 OK")]
		[InlineData("http", "200 OK")]
		[InlineData("http", "404 Not Found")]
		public void WwwFetchesFileAndHttpUrls(string scheme, string status)
		{
			File.WriteAllText(Path.Combine(m_Dir, "data.bin"), "local data");
			using (Server server = new Server(Http(status, "web data")))
			{
				App app = ViewerHost.StartInitialized();
				FileDownloader dl = app.gameObject.AddComponent<FileDownloader>();
				dl.NeedWWW = true;
				byte[] got = null;
				WWW www = null;
				// The handler receives the bytes, the WWW object and the downloader. Only the last
				// call is kept.
				dl.StateChanged += (b, w, inst) => { got = b; www = w; };
				dl.LoadFile(scheme == "file" ? "file://" + m_Dir + "/data.bin" : server.Url + "data.bin");
				Assert.True(Pump(() => dl.State != FileDownloader.EnState.LOADING));
				if (status != "200 OK")
				{
					Assert.Equal(FileDownloader.EnState.FAILED, dl.State);
					Assert.Null(got);
					// On a failed request the bytes are null and the WWW error starts with the
					// status code.
					Assert.StartsWith("404", www.error);
					return;
				}
				Assert.Equal(FileDownloader.EnState.DONE, dl.State);
				Assert.Equal(scheme == "file" ? "local data" : "web data", Encoding.UTF8.GetString(got));
				Assert.Equal(scheme == "file" ? 0 : 1, server.Requests.Count);
				if (scheme == "http")
					Assert.StartsWith("GET /data.bin?t=", server.Requests[0]);
			}
		}

		FileDownloader StartWebClientDownload(Server server, string md5)
		{
			App app = ViewerHost.StartInitialized();
			FileDownloader dl = app.gameObject.AddComponent<FileDownloader>();
			dl.NeedWWW = true;
			// WriteToFile selects the path that downloads into the tmp folder and checks the size
			// and the expected MD5.
			dl.WriteToFile = true;
			dl.ExpectedMd5 = md5;
			return dl;
		}

		const string PAYLOAD = "0123456789abcdef";
		const string PAYLOAD_MD5 = "4032af8d61035123906e58e067140cc5";

		[Fact]
		public void WebClientDownloadsIntoTheTmpFolderAndChecksSizeAndMd5()
		{
			using (Server server = new Server(Http("200 OK", PAYLOAD)))
			{
				FileDownloader dl = StartWebClientDownload(server, PAYLOAD_MD5);
				FileDownloader.EnState state = FileDownloader.EnState.NONE;
				string tmp = null, content = null;
				byte[] got = new byte[0];
				// The tmp file is read inside the handler because it is gone afterwards, as the
				// File.Exists assert shows.
				dl.StateChanged += (b, w, inst) => { state = inst.State; got = b; tmp = inst.TmpFile; content = File.ReadAllText(tmp); };
				dl.LoadFile(server.Url + "big.bin");
				Assert.True(Pump(() => tmp != null));
				// The data is handed on as the file in the tmp folder, valid while the handler runs.
				Assert.Equal(FileDownloader.EnState.DONE, state);
				// In file mode the bytes argument is null, and the data is only available in
				// TmpFile.
				Assert.Null(got);
				Assert.StartsWith(m_Dir + "/tmp/file_", tmp);
				Assert.Equal(PAYLOAD, content);
				Assert.False(File.Exists(tmp));
				Assert.Contains("perform md5 check for downloaded file of: " + server.Url + "big.bin", m_Log.ToString());
				// This path requests the bare URL, with no t query parameter.
				Assert.Equal("GET /big.bin HTTP/1.1", server.Requests.Single().Split('\r')[0]);
			}
		}

		[Theory]
		[InlineData("short", "", 3, "file size does not match! download not completed! 8 from 16")]
		[InlineData("ok", "00000000000000000000000000000000", 3, "md5 check after download indicated an error")]
		[InlineData("missing", "", 3, "Webclient error downloading!")]
		[InlineData("short,ok", PAYLOAD_MD5, 2, "retry...")]
		public void WebClientRetriesTwiceThenFails(string answers, string md5, int requests, string logged)
		{
			// Server repeats its last response, so a single answer is served to the first request
			// and to both retries.
			string[] responses = answers.Split(',').Select(a => a == "ok" ? Http("200 OK", PAYLOAD)
				: a == "short" ? Http("200 OK", PAYLOAD.Substring(0, 8), PAYLOAD.Length) : Http("404 Not Found", "")).ToArray();
			using (Server server = new Server(responses))
			{
				FileDownloader dl = StartWebClientDownload(server, md5);
				FileDownloader.EnState state = FileDownloader.EnState.NONE;
				dl.StateChanged += (b, w, inst) => state = inst.State;
				dl.LoadFile(server.Url + "big.bin");
				Assert.True(Pump(() => state != FileDownloader.EnState.NONE));
				Assert.Equal(answers.EndsWith("ok") && md5 == PAYLOAD_MD5 ? FileDownloader.EnState.DONE : FileDownloader.EnState.FAILED, state);
				Assert.Equal(requests, server.Requests.Count);
				Assert.Contains(logged, m_Log.ToString());
				// The tmp folder is empty afterwards, whether the download succeeded or failed.
				Assert.Empty(Directory.GetFiles(m_Dir + "/tmp"));
			}
		}

		[Fact]
		public void StoppingOrRestartingAPendingRequestCancelsItAtOnceAndDropsItsLateAnswer()
		{
			using (Server slow = new Server(Http("200 OK", "late")))
			using (Server server = new Server(Http("200 OK", "second")))
			{
				// Holds every answer of the slow server until the gate is set.
				slow.Gate.Reset();
				App app = ViewerHost.StartInitialized();
				HttpRequest req = app.gameObject.AddComponent<HttpRequest>();
				List<HttpRequest.EnState> states = new List<HttpRequest.EnState>();
				req.StateChanged += r => states.Add(r.State);
				WWWForm form = new WWWForm();
				form.AddField("submit", 1);
				DateTime start = DateTime.Now;
				req.StartRequest(slow.Url + "first", form);
				ViewerHost.Frames(2);
				req.StopRequest();
				req.StartRequest(slow.Url + "first", form);
				ViewerHost.Frames(2);
				// Starting a new request while the previous one is pending cancels the pending one
				// as well.
				req.StartRequest(server.Url + "second", form);
				Assert.True(Pump(() => req.Done));
				// Under 2 s shows that cancelling did not wait for the held answers, which the
				// gate holds for up to 10 s.
				Assert.True((DateTime.Now - start).TotalSeconds < 2);
				// the stopped requests' answers come in after the new request is done
				slow.Gate.Set();
				// Requests are counted only once the gate lets them be answered, so a count of 2
				// means both late answers were sent.
				Assert.True(Pump(() => slow.Requests.Count == 2));
				// Runs frames for a while without a stop condition, so any late answer would have
				// time to reach the request.
				ViewerHost.RunUntil(() => { Thread.Sleep(2); return false; }, 100);
				Assert.Equal("second", req.ResponeValue);
				// Each abandoned request goes PENDING, CANCELED, NONE. After two of those, only
				// the last request reaches DONE, and the late answers change neither the states
				// nor the response.
				HttpRequest.EnState[] once = { HttpRequest.EnState.PENDING, HttpRequest.EnState.CANCELED, HttpRequest.EnState.NONE };
				Assert.Equal(once.Concat(once).Concat(new[] { HttpRequest.EnState.PENDING, HttpRequest.EnState.DONE }), states);
			}
		}

		static string LogName()
		{
			// The expected start of the log file name. The device name is included with every
			// character other than letters, digits and underscore replaced by _.
			return "log__00000000__" + Regex.Replace(SystemInfo.deviceName, "[^A-Za-z0-9_]", "_") + "__";
		}

		[Fact]
		public void DevBuildWritesItsLogFileAndKeepsThreeOldOnes()
		{
			string logs = Path.Combine(m_Dir, "logs");
			Directory.CreateDirectory(logs);
			for (int i = 1; i <= 5; i++)
			{
				File.WriteAllText(Path.Combine(logs, "old" + i + ".txt"), "old");
				// Dates the old logs 9 down to 5 days ago, so old1 is the oldest and old5 the
				// newest.
				File.SetLastWriteTime(Path.Combine(logs, "old" + i + ".txt"), DateTime.Now.AddDays(i - 10));
			}
			App.DEV_BUILD = true;
			ViewerHost.StartInitialized();
			Application.Quit();
			ViewerHost.Frames(1);
			string[] files = Directory.GetFiles(logs).Select(Path.GetFileName).OrderBy(f => f).ToArray();
			// The two oldest files were removed and the three newest kept.
			Assert.Equal(new[] { "old3.txt", "old4.txt", "old5.txt" }, files.Where(f => f.StartsWith("old")));
			string text = File.ReadAllText(Path.Combine(logs, files.Single(f => f.StartsWith(LogName()))));
			Assert.Contains("App started! PalettePLAY Version: ", text);
			Assert.Contains("App init...", text);
			Assert.Contains(" - APP QUIT! -", text);
		}

		[Theory]
		[InlineData("200 OK", "upload done! ")]
		[InlineData("500 Internal Server Error", "upload failed! ")]
		public void SndButtonPostsTheLogFilesToTheRepositoryAddress(string status, string result)
		{
			using (Server server = new Server(Http(status, "thanks")))
			{
				App.DEV_BUILD = true;
				App.REPOSITORY_DEV = server.Url;
				ViewerHost.StartInitialized();
				// F11 is held for exactly one frame, so the key acts once.
				Input.SetKey(KeyCode.F11, true);
				ViewerHost.Frames(1);
				Input.SetKey(KeyCode.F11, false);
				// A mouse-up at this position clicks the send button, which starts the upload.
				Event.Enqueue(new Event { type = EventType.MouseUp, mousePosition = new Vector2(Screen.width - 25, Screen.height - 270) });
				Assert.True(Pump(() => m_Log.ToString().Contains(result)));
				string req = server.Requests.Single();
				Assert.StartsWith("POST /palettePLAYTestEnv/scripts/debugLogUploader.php HTTP/1.1", req);
				Assert.Contains("name=\"filename\"", req);
				// The upload is a multipart form with a filename field and the current log file
				// attached.
				Assert.Contains("name=\"file_log\"; filename=\"" + LogName(), req);
				Assert.Contains("App init...", req);
				// The log file is reopened after the upload and goes on recording.
				string file = Directory.GetFiles(Path.Combine(m_Dir, "logs")).Single();
				Assert.Contains(result, FileHelper.ReadTextFromFile(file));
			}
		}

		[Fact]
		public void TouchKeyboardOnDesktopOpensOnlyWhenCalledAndHoldsItsLockForAQuarterSecond()
		{
			ViewerHost.StartInitialized();
			TouchScreenKeyboardHelper helper = RyDialogManager.Instance.TouchScreenKeyboardHelper;
			helper.SetTextInput(RyGUImanager.Create<RyGUItextInputField>("Field", null));
			// Setting a text input on desktop does not open a keyboard by itself.
			Assert.Null(helper.Keyboard);

			TouchScreenKeyboard kb = TouchScreenKeyboard.Open("abc", TouchScreenKeyboardType.Default, new Rect(0, 0, 100, 20), true, false);
			// At 60 frames per second a quarter second is 15 frames. After 14 frames and an Update
			// the keyboard is still locked, and after 16 frames it is unlocked and done.
			ViewerHost.Frames(14);
			kb.Update();
			Assert.True(kb.locked);
			Assert.False(kb.done);
			ViewerHost.Frames(2);
			Assert.False(kb.locked);
			Assert.True(kb.done);
			Assert.Equal(string.Empty, kb.text);

			TouchGesturesTracker tracker = new TouchGesturesTracker();
			// Two touches each moving 5 units toward the other are not read as a gesture after one
			// Tick.
			Input.SetTouches(new Touch(0, new Vector2(10, 10), new Vector2(5, 0), TouchPhase.Moved, 1), new Touch(1, new Vector2(50, 10), new Vector2(-5, 0), TouchPhase.Moved, 1));
			tracker.Tick();
			Assert.Equal(TouchGesturesTracker.EnGesture.NONE, tracker.Gesture);
		}
	}
}
