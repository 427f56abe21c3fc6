/*
 * Reuses objects of any type. GetObject returns null when the pool is empty, so the caller must
 * create one. FreeObject drops the object once the pool holds MaxCount items, and a MaxCount of
 * zero or less means there is no limit. Every access locks Pool.
 */
using System;
using System.Collections.Generic;

namespace Car_Engine
{
    public class ObjectPool
    {
        private LinkedList<object> Pool = new LinkedList<object>();
        public int MaxCount = -1;
        public ObjectPool()
        {

        }

        public ObjectPool(int _MaxCount)
        {
            MaxCount = _MaxCount;
        }

        public object GetObject()
        {
            object Obj = null;
            lock (Pool)
            {
                if (Pool.Count != 0)
                {
                    Obj = Pool.First.Value;
                    Pool.RemoveFirst();
                }
            }
            return Obj;
        }
        public void FreeObject(object _Obj)
        {
            lock (Pool)
            {
                if (MaxCount > 0 && Pool.Count >= MaxCount)
                    return;
                Pool.AddLast(_Obj);
            }
        }
        public int Count()
        {
            lock (Pool)
                return Pool.Count;
        }
    }
}
