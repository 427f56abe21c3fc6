/*
 * Reuses replay buffers of 10000 CarUpdateState entries, starting with eleven. GetReplay takes the
 * first free buffer or allocates a new one of the same size when the pool is empty. FreeReplay
 * appends the buffer to the end, so buffers are handed out in the order they were returned. Both
 * lock Pool, and buffers are not cleared between uses.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    public class ReplaysPool
    {
        public static LinkedList<CarUpdateState[]> Pool = new LinkedList<CarUpdateState[]>(new CarUpdateState[][]{
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000],
            new CarUpdateState[10000]});

        public static CarUpdateState[] GetReplay()
        {
            CarUpdateState[] Replay = null;
            lock (Pool)
            {
                if (Pool.Count != 0)
                {
                    Replay = Pool.First.Value;
                    Pool.RemoveFirst();
                }
                else
                {
                    Replay = new CarUpdateState[10000];
                }
            }
            return Replay;
        }
        public static void FreeReplay(CarUpdateState[] _Replay)
        {
            lock (Pool)
                Pool.AddLast(_Replay);
        }
    }
}
