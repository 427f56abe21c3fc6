/*
 * Shares buffers of 1,000,000 bytes, starting with five. GetArray takes the oldest free buffer or
 * allocates a new one once the pool is empty, and FreeArray appends a buffer. Both lock Pool so
 * threads can share it. Buffers keep their old contents.
 */
using System;
using System.Collections.Generic;

namespace Car_Engine
{
    public static class MemoryPool
    {
        public static LinkedList<byte[]> Pool = new LinkedList<byte[]>(new byte[5][]
        {
            new byte[1000000],new byte[1000000],new byte[1000000],new byte[1000000],new byte[1000000]
        });

        public static byte[] GetArray()
        {

            byte[] Array = null;
            lock (Pool)
            {
                if (Pool.Count != 0)
                {
                    Array = Pool.First.Value;
                    Pool.RemoveFirst();
                }
                else
                {
                    Array = new byte[1000000];
                }
            }
            return Array;
        }
        public static void FreeArray(byte[] _Array)
        {
            lock (Pool)
                Pool.AddLast(_Array);
        }
    }
}
