using System;

/// <summary>
/// Keeps an int masked with a key of its own, so the plain number is never held in memory.
/// setData also draws a new key.
/// </summary>
public class DataLock
{
	private static readonly Random s_random = new Random();

	private int m_key;
	private int m_data;

	public DataLock()
	{
		m_key = NextKey();
		m_data = m_key;
	}

	public void setData(int value)
	{
		m_key = NextKey();
		m_data = value ^ m_key;
	}

	public void setSimpleData(int value)
	{
		m_data = value ^ m_key;
	}

	public int getSimpleData()
	{
		return m_data ^ m_key;
	}

	private static int NextKey()
	{
		lock (s_random)
		{
			return s_random.Next(int.MinValue, int.MaxValue);
		}
	}
}
