using System.Collections.Generic;
using System.Threading;

namespace SocketCommon
{
    /// <summary>
    /// The one queue that receive threads put finished packets into and the main loop takes them
    /// from, in arrival order.
    /// </summary>
    public class PacketQueue
    {
        static PacketQueue instance = new PacketQueue();

        Queue<PacketBase> queue = new Queue<PacketBase>();
        AutoResetEvent enqueued = new AutoResetEvent(false);

        public static PacketQueue GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Returns the number of packets now waiting.
        /// </summary>
        public int Enqueue(PacketBase _packet)
        {
            int count;
            lock (queue)
            {
                queue.Enqueue(_packet);
                count = queue.Count;
            }
            enqueued.Set();
            return count;
        }

        /// <summary>
        /// Takes the waiting packets one by one until the queue is empty.
        /// </summary>
        public IEnumerable<PacketBase> NextPacket
        {
            get
            {
                while (true)
                {
                    PacketBase packet;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                            yield break;
                        packet = queue.Dequeue();
                    }
                    yield return packet;
                }
            }
        }

        /// <summary>
        /// Blocks until a packet is put in or the time (ms) passes.
        /// </summary>
        public bool WaitOne(int _millisecondsTimeout)
        {
            return enqueued.WaitOne(_millisecondsTimeout);
        }
    }
}
