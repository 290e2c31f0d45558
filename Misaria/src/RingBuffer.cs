using System;

/// <summary>
/// Keeps the last Capacity items added; once full, each Add drops the oldest. GetAt(0) is the
/// oldest item still kept, GetAt(Used - 1) the newest. Safe to fill from another thread.
/// </summary>
public class RingBuffer<T>
{
	private T[]			m_aItems;
	private int			m_iFirst;
	private int			m_iUsed;
	private object		m_Lock = new object();

	public RingBuffer(int iCapacity)
	{
		if (iCapacity <= 0) {
			throw new ArgumentOutOfRangeException("iCapacity");
		}
		m_aItems = new T[iCapacity];
	}

	public int Used
	{
		get { lock (m_Lock) { return m_iUsed; } }
	}

	public void Add(T item)
	{
		lock (m_Lock) {
			if (m_iUsed < m_aItems.Length) {
				m_aItems[(m_iFirst + m_iUsed) % m_aItems.Length] = item;
				m_iUsed++;
			} else {
				m_aItems[m_iFirst] = item;
				m_iFirst = (m_iFirst + 1) % m_aItems.Length;
			}
		}
	}

	public T GetAt(int i)
	{
		lock (m_Lock) {
			if (i < 0 || i >= m_iUsed) {
				throw new ArgumentOutOfRangeException("i");
			}
			return m_aItems[(m_iFirst + i) % m_aItems.Length];
		}
	}
}
