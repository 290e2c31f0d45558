using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Reads little-endian values from a window of a byte array (the scene file). Pos and Size count
/// from the start of the window. Reading past its end throws an ArgumentOutOfRangeException.
/// </summary>
public class MemStreamOut
{
	[StructLayout(LayoutKind.Explicit)]
	private struct IntFloat
	{
		[FieldOffset(0)] public int		i;
		[FieldOffset(0)] public float	f;
	}

	private byte[]	m_abBuf;
	private int		m_iOffset;
	private int		m_iSize;
	private int		m_iPos;

	/// <summary>
	/// iSize 0 takes the buffer from iOffset to its end.
	/// </summary>
	public MemStreamOut(byte[] abBuf, int iOffset, int iSize)
	{
		if (iSize == 0) {
			iSize = abBuf.Length - iOffset;
		}
		if (iOffset < 0 || iSize < 0 || iOffset + iSize > abBuf.Length) {
			throw new ArgumentOutOfRangeException("iSize", "window exceeds the buffer");
		}
		m_abBuf = abBuf;
		m_iOffset = iOffset;
		m_iSize = iSize;
		m_iPos = 0;
	}

	public int Pos
	{
		get { return m_iPos; }
		set {
			if (value < 0 || value > m_iSize) {
				throw new ArgumentOutOfRangeException("Pos", "position outside the stream");
			}
			m_iPos = value;
		}
	}

	public int Size
	{
		get { return m_iSize; }
	}

	/// <summary>
	/// The bytes as Pos indexes them: the buffer itself for a window starting at 0, else a copy of
	/// the window.
	/// </summary>
	public byte[] GetBytes()
	{
		if (m_iOffset == 0) {
			return m_abBuf;
		}
		byte[] abWnd = new byte[m_iSize];
		Array.Copy(m_abBuf, m_iOffset, abWnd, 0, m_iSize);
		return abWnd;
	}

	/// <summary>
	/// Lets go of the buffer; the stream is empty afterwards.
	/// </summary>
	public void Reset()
	{
		m_abBuf = new byte[0];
		m_iOffset = 0;
		m_iSize = 0;
		m_iPos = 0;
	}

	// Index in m_abBuf of the next iCnt bytes, which are then consumed.
	private int Take(long iCnt)
	{
		if (iCnt < 0 || iCnt > m_iSize - m_iPos) {
			throw new ArgumentOutOfRangeException("iCnt",
				string.Format("reading {0} bytes at {1} passes the end of the stream ({2})", iCnt, m_iPos, m_iSize));
		}
		int iIdx = m_iOffset + m_iPos;
		m_iPos += (int)iCnt;
		return iIdx;
	}

	public byte ReadByte()
	{
		return m_abBuf[Take(1)];
	}

	public short ReadShort()
	{
		int i = Take(2);
		return (short)(m_abBuf[i] | (m_abBuf[i + 1] << 8));
	}

	public int ReadInt()
	{
		int i = Take(4);
		return m_abBuf[i] | (m_abBuf[i + 1] << 8) | (m_abBuf[i + 2] << 16) | (m_abBuf[i + 3] << 24);
	}

	public float ReadFloat()
	{
		IntFloat v = new IntFloat();
		v.i = ReadInt();
		return v.f;
	}

	public void ReadFloatTriple(out float fX, out float fY, out float fZ)
	{
		fX = ReadFloat();
		fY = ReadFloat();
		fZ = ReadFloat();
	}

	public void ReadFloatQuadruple(out float fX, out float fY, out float fZ, out float fW)
	{
		fX = ReadFloat();
		fY = ReadFloat();
		fZ = ReadFloat();
		fW = ReadFloat();
	}

	public byte[] ReadArray(uint uiCnt)
	{
		int i = Take(uiCnt);
		byte[] ab = new byte[uiCnt];
		Array.Copy(m_abBuf, i, ab, 0, (int)uiCnt);
		return ab;
	}

	/// <summary>
	/// Single-byte string behind its int32 byte count: one char per byte (ISO-8859-1).
	/// </summary>
	public string ReadSbStr()
	{
		int iLen = ReadInt();
		int i = Take(iLen);
		char[] ac = new char[iLen];
		for (int k = 0; k < iLen; k++) {
			ac[k] = (char)m_abBuf[i + k];
		}
		return new string(ac);
	}

	/// <summary>
	/// UTF-8 string behind its int32 byte count.
	/// </summary>
	public string ReadMbStr()
	{
		int iLen = ReadInt();
		return Encoding.UTF8.GetString(m_abBuf, Take(iLen), iLen);
	}
}

/// <summary>
/// Collects little-endian values in a growing buffer, the counterpart of MemStreamOut.
/// </summary>
public class MemStreamIn
{
	private MemoryStream	m_Stream = new MemoryStream();

	public void WriteInt(int iVal)
	{
		m_Stream.WriteByte((byte)iVal);
		m_Stream.WriteByte((byte)(iVal >> 8));
		m_Stream.WriteByte((byte)(iVal >> 16));
		m_Stream.WriteByte((byte)(iVal >> 24));
	}

	public void WriteFloat(float fVal)
	{
		byte[] ab = BitConverter.GetBytes(fVal);
		if (!BitConverter.IsLittleEndian) {
			Array.Reverse(ab);
		}
		m_Stream.Write(ab, 0, 4);
	}

	/// <summary>
	/// The underlying buffer; only its first Length bytes are written.
	/// </summary>
	public byte[] GetBuffer()
	{
		return m_Stream.GetBuffer();
	}

	public long Length
	{
		get { return m_Stream.Length; }
	}
}
