// Stand-in for NGUI's BetterList<T>: a list over an open array (buffer, size) that NGUI fills its
// geometry into. It holds and returns its items for real; nothing is drawn from it.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
	/// <summary>The backing array; only the first size entries are in use.</summary>
	public T[] buffer;

	/// <summary>How many entries of buffer are in use.</summary>
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	void AllocateMore()
	{
		T[] grown = (buffer != null) ? new T[Math.Max(buffer.Length << 1, 32)] : new T[32];
		if (buffer != null && size > 0) Array.Copy(buffer, grown, size);
		buffer = grown;
	}

	/// <summary>Forgets the items but keeps the buffer for reuse.</summary>
	public void Clear() { size = 0; }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		buffer[size++] = item;
	}

	/// <summary>Makes room for count more items without adding any.</summary>
	public void Expand(int count)
	{
		if (count <= 0) return;
		int needed = size + count;
		if (buffer != null && buffer.Length >= needed) return;
		T[] grown = new T[Math.Max(needed, buffer == null ? 32 : buffer.Length << 1)];
		if (buffer != null && size > 0) Array.Copy(buffer, grown, size);
		buffer = grown;
	}

	public bool Contains(T item)
	{
		return IndexOf(item) >= 0;
	}

	public int IndexOf(T item)
	{
		if (buffer == null) return -1;
		EqualityComparer<T> eq = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i) if (eq.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0) return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (buffer == null || index < 0 || index >= size) return;
		--size;
		for (int i = index; i < size; ++i) buffer[i] = buffer[i + 1];
		buffer[size] = default(T);
	}
}
