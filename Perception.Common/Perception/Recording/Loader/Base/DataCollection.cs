using System.Collections;
using System.Collections.Generic;

namespace Perception.Recording.Loader.Base
{
    /// <summary>
    /// The channels or sweeps of a recorder, counted from 1 like the recording interface counts them.
    /// </summary>
    public class DataCollection<T> : IEnumerable<T>
    {
        private List<T> m_Items = new List<T>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public T this[int Index]
        {
            get { return m_Items[Index - 1]; }
        }

        internal void Add(T Item)
        {
            m_Items.Add(Item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
