/*
 * Keeps a per-session text log in the user-data logs folder and uploads the folder's log files as
 * HTTP form posts. Init prunes the folder to the three newest files and opens a new file; AddLog
 * takes the message, stack trace and type and appends and flushes a line; SendLogFiles closes the
 * open file, posts every .txt file, then reopens the current file for appending. A counter of
 * pending uploads, lowered by the state-change callback, drives CanUpload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System;
using System.Linq;

public class DevLogger
{
    StreamWriter m_LogFile = null;
    /// <summary>
    /// Number of upload requests started whose final state has not yet been handled.
    /// </summary>
    int m_WaitForLogUpload = 0;
    public bool CanUpload { get { return m_WaitForLogUpload <= 0; } }

    public void Init()
    {
        Debug.Log("- InitLogArchiving -");
        string strDir = App.FormURI("logs/", App.EnLocation.USERDATA);

        // purge old ones
        try
        {
            FileHelper.CreateDirectory(strDir);

            string[] files = Directory.GetFiles(strDir, "*.txt");
            List<LogFileInf> fileinfs = new List<LogFileInf>();
            foreach (string file in files)
            {                
                LogFileInf fileinf = new LogFileInf();
                fileinf.date = File.GetLastWriteTime(file);
                fileinf.strFile = file;
                fileinfs.Add(fileinf);
            }
            // Sorted oldest first, files are deleted until three remain; with five files the two
            // oldest go, and the new file opened below makes four.
            if (fileinfs.Count > 3)
            {
                fileinfs = fileinfs.OrderBy(x => x.date.Ticks).ToList();
                int count = fileinfs.Count;
                foreach (LogFileInf fileinf in fileinfs)
                {
                    File.Delete(fileinf.strFile);
                    count--;
                    if(count <= 3)
                       break;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        // create new one
        try
        {
            string dt = System.DateTime.Now.ToString("dd-MM--HH-mm-ss");

            string devicename = SystemInfo.deviceName;
            // Every character outside letters, digits and underscore becomes an underscore, so "My
            // PC-1" turns into "My_PC_1".
            if (devicename != string.Empty) devicename = Regex.Replace(devicename, @"[^A-Za-z0-9_]", "_");

            int iFileId = 0;
            // The id is always 0 and formats as 00000000, so names differ only by device and the
            // second-resolution timestamp.
            string name = String.Format("log__{0:X08}__{1}__{2}.txt", iFileId, devicename, dt);

            // FileShare.Read lets other readers open the log while this writer holds it.
            m_LogFile = new StreamWriter(new FileStream(strDir + name, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
            Debug.Log("------ logto: " + ((FileStream)m_LogFile.BaseStream).Name);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public void Close()
    {
        if (m_LogFile != null)
        {
            m_LogFile.Close();
            m_LogFile = null;
        }
    }

    class LogFileInf
    {
        public DateTime date;
        public string strFile;
    }

    public void AddLog(string logString, string stackTrace, LogType type)
    {
        if (m_LogFile != null)
        {
            // Plain Log messages are written as is; other types get a prefix such as "<Warning> ".
            if (type == LogType.Log)
            {
                m_LogFile.WriteLine(logString);
            }
            else
            {
                m_LogFile.WriteLine("<" + type + "> " + logString);
            }
            // Flushing after each line keeps the file complete even if Close is never reached.
            m_LogFile.Flush();
        }
    }

    public void SendLogFiles()
    {
        Debug.Log("- SendLogFiles -");

        string strDir = App.FormURI("logs/", App.EnLocation.USERDATA);
        string currName = string.Empty;
        if (m_LogFile != null)
        {
            // tmp close it before access...
            currName = ((FileStream)m_LogFile.BaseStream).Name;
            m_LogFile.Close();
            m_LogFile = null;
        }

        try
        {
            FileHelper.CreateDirectory(strDir);
            m_WaitForLogUpload = 0;
            string[] files = Directory.GetFiles(strDir, "*.txt");
            foreach (string file in files)
            {
                WWWForm form = new WWWForm();
                string name = Path.GetFileName(file);
                form.AddField("submit", 1);
                form.AddField("filename", name);
                form.AddField("uid", "-unknown-");
                form.AddField("hash", string.Empty);
                // The whole file is read into memory and sent as UTF-8 bytes under the file's own
                // name.
                form.AddBinaryData("file_log", Encoding.UTF8.GetBytes(FileHelper.ReadTextFromFile(file)), name);

                HttpRequest req = App.Instance.gameObject.AddComponent<HttpRequest>();
                req.AutoDestroy = true;
                req.UserData = name;
                req.StartRequest(App.REPOSITORY_DEV + "palettePLAYTestEnv/scripts/debugLogUploader.php", form);
                req.StateChanged += new HttpRequest.DlgStateChanged(OnDebugLogUploadStateChanged);
                req.UserTag = 234;
                m_WaitForLogUpload++;
            }
        }
        catch (Exception e)
        {
            // An exception ends the loop; requests already started stay counted.
            Debug.Log(e.Message);
        }

        if (currName != string.Empty)
        {
            m_LogFile = new StreamWriter(new FileStream(currName, FileMode.Append, FileAccess.Write, FileShare.Read));
        }
    }

    public void OnDebugLogUploadStateChanged(HttpRequest req)
    {
        // Only final states count, so each request lowers the counter once.
        if(!req.HasFinalState)
            return;

        m_WaitForLogUpload--;

        string logfile = (string)req.UserData;
        if (Application.isEditor)
        {
            string sRet = req.ResponeValue;

            // In the editor the server reply overwrites out.html in the working directory, so only
            // the last reply remains.
            FileStream FileMgr = new FileStream("out.html", FileMode.Create);
            Byte[] content = new UTF8Encoding(true).GetBytes(sRet);
            FileMgr.Write(content, 0, content.Length);
            FileMgr.Close();
        }

        if (req.Done)
            Debug.Log("upload done! "+logfile);
        else
            Debug.Log("upload failed! " +logfile);
    }
}
