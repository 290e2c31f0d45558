using System;
using System.IO;
using System.Text;

/// <summary>
/// File access helpers on plain local paths.
/// </summary>
public static class FileHelper
{
	public static byte[] ReadFileData(string strFile)
	{
		return File.ReadAllBytes(strFile);
	}

	/// <summary>
	/// Reads the whole file as text (UTF-8 unless a byte order mark says otherwise), also while
	/// another writer still has it open.
	/// </summary>
	public static string ReadTextFromFile(string strFile)
	{
		using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		using (StreamReader rd = new StreamReader(fs, Encoding.UTF8, true)) {
			return rd.ReadToEnd();
		}
	}

	/// <summary>
	/// Creates the directory and any missing parents; an existing one is left as it is.
	/// </summary>
	public static void CreateDirectory(string strDir)
	{
		Directory.CreateDirectory(strDir);
	}

	public static bool DoesFileExist(string strFile)
	{
		return File.Exists(strFile);
	}

	/// <summary>
	/// True when the file exists but cannot be opened for exclusive read/write access, e.g. while a
	/// download still writes it.
	/// </summary>
	public static bool IsFileLocked(string strFile)
	{
		if (!File.Exists(strFile)) {
			return false;
		}
		try {
			using (new FileStream(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
			}
		} catch (IOException) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Size in bytes, -1 when there is no such file.
	/// </summary>
	public static long GetFileSize(string strFile)
	{
		return File.Exists(strFile) ? new FileInfo(strFile).Length : -1L;
	}

	/// <summary>
	/// False when the file could not be deleted (e.g. still locked); a missing file counts as
	/// deleted.
	/// </summary>
	public static bool DeleteFile(string strFile)
	{
		try {
			File.Delete(strFile);
		} catch (IOException) {
			return false;
		} catch (UnauthorizedAccessException) {
			return false;
		}
		return true;
	}
}

/// <summary>
/// A file opened for reading, its stream open through FileBaseStream until Reset closes it.
/// </summary>
public class FileStreamOut
{
	private FileStream		m_Stream;

	public FileStreamOut(string strFile)
	{
		m_Stream = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.Read);
	}

	public Stream FileBaseStream
	{
		get { return m_Stream; }
	}

	public void Reset()
	{
		if (m_Stream != null) {
			m_Stream.Dispose();
			m_Stream = null;
		}
	}
}
