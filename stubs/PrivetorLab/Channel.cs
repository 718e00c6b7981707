// Stand-in for the PrivetorLab vendor SDK: message queues (PrivetorLab.IO): KChannel<T>, a set of
// numbered FIFO queues that only accept data isValidData lets through.
using System.Collections.Generic;

namespace PrivetorLab.IO
{
    public class KChannel<T>
    {
        private struct Entry
        {
            public long order;
            public T data;
        }

        private readonly Queue<Entry>[] queues;
        private long pushed;

        public KChannel(int queueNumber)
        {
            queues = new Queue<Entry>[queueNumber < 1 ? 1 : queueNumber];
            for (int i = 0; i < queues.Length; i++)
                queues[i] = new Queue<Entry>();
        }

        // Whether data may go into queue; subclasses filter (by default anything but null).
        protected virtual bool isValidData(T data, int queue)
        {
            return data != null;
        }

        // Adds data at the end of queue, if it is valid.
        public void Push(T data, int queue)
        {
            if (queue < 0 || queue >= queues.Length || !isValidData(data, queue))
                return;
            queues[queue].Enqueue(new Entry { order = pushed++, data = data });
        }

        // allQueues false: the oldest entry of queue. allQueues true: falls through to the other
        // queues too, taking the oldest entry of all of them (push order), so e.g. sent and
        // received messages come out together in the order they were pushed.
        // default(T) when there is nothing to take.
        public T Pop(int queue, bool allQueues)
        {
            Queue<Entry> from = null;
            if (!allQueues)
            {
                if (queue >= 0 && queue < queues.Length && queues[queue].Count > 0)
                    from = queues[queue];
            }
            else
            {
                foreach (Queue<Entry> q in queues)
                {
                    if (q.Count > 0 && (from == null || q.Peek().order < from.Peek().order))
                        from = q;
                }
            }
            return from == null ? default(T) : from.Dequeue().data;
        }

        // Entries in all queues.
        public int messageCount
        {
            get
            {
                int count = 0;
                foreach (Queue<Entry> q in queues)
                    count += q.Count;
                return count;
            }
        }
    }
}
