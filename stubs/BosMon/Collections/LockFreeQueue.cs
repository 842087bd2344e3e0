// Stand-in for the host program's API (collections): a queue many threads fill and one drains.
using System.Collections.Concurrent;

namespace BosMon.Collections
{
    public sealed class LockFreeQueue<T>
    {
        private readonly ConcurrentQueue<T> items = new ConcurrentQueue<T>();

        public void Enqueue(T item)
        {
            items.Enqueue(item);
        }

        public bool Dequeue(out T item)
        {
            return items.TryDequeue(out item);
        }
    }
}
