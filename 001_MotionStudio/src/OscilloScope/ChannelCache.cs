/*
 * Keeps one FIFO queue of integer samples per registered channel index. SetChannels empties and
 * replaces the set of channels. For unregistered indexes, Add drops the value, GetCount returns 0
 * and Remove returns nothing.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MotionStudio.OscilloScope
{
    public class ChannelCache
    {
        private readonly Dictionary<int, ConcurrentQueue<int>> _cache = new Dictionary<int, ConcurrentQueue<int>>();

        public void SetChannels(IEnumerable<int> indexArray)
        {
            this.Clear();
            _cache.Clear();
            foreach(var index in indexArray)
            {
                _cache[index] = new ConcurrentQueue<int>();
            }
        }

        public void Add(int index, int value)
        {
            if (_cache.ContainsKey(index))
            {
                _cache[index].Enqueue(value);
            }
        }

        public int GetCount(int index)
        {
            return _cache.ContainsKey(index) ? _cache[index].Count : 0;
        }

        /// <summary>
        /// Returns false with value 0 when the index is unknown or its queue is empty.
        /// </summary>
        public bool Remove(int index,out int value)
        {
            value = 0;
            return _cache.ContainsKey(index) && _cache[index].TryDequeue(out value);
        }

        public void Clear()
        {
            foreach(var item in _cache.Values)
            {
                int value;
                while (item.TryDequeue(out value)) ;
            }
        }
    }
}
