// Stand-in for UNet's SyncList<T> and SyncListInt: a list whose whole content the server sends when it changes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	internal interface ISyncList
	{
		void SetItems(object[] items);
	}

	public abstract class SyncList<T> : IList<T>, ISyncList
	{
		readonly List<T> m_Objects = new List<T>();

		public int Count { get { return m_Objects.Count; } }

		public bool IsReadOnly { get { return false; } }

		public T this[int i]
		{
			get { return m_Objects[i]; }
			set { m_Objects[i] = value; }
		}

		/// <summary>
		/// No change callback fires here or in the other edits, unlike UNet's SyncList, which calls
		/// its Callback on each change.
		/// </summary>
		public void Add(T item)
		{
			m_Objects.Add(item);
		}

		public void Clear()
		{
			m_Objects.Clear();
		}

		public bool Contains(T item)
		{
			return m_Objects.Contains(item);
		}

		public void CopyTo(T[] array, int index)
		{
			m_Objects.CopyTo(array, index);
		}

		public int IndexOf(T item)
		{
			return m_Objects.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			m_Objects.Insert(index, item);
		}

		public bool Remove(T item)
		{
			return m_Objects.Remove(item);
		}

		public void RemoveAt(int index)
		{
			m_Objects.RemoveAt(index);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_Objects.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Objects.GetEnumerator();
		}

		void ISyncList.SetItems(object[] items)
		{
			m_Objects.Clear();
			foreach (object item in items)
				m_Objects.Add((T)item);
		}
	}

	public class SyncListInt : SyncList<int>
	{
	}
}
