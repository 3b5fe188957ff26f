/*
 * Reusable objects kept in a ConcurrentQueue. Get takes a queued object, or builds a new one with
 * the generator when none is queued; Put queues an object; ToListAndClear drains the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CyvaVan.Common.Shared.Utils
{
    public class ObjectPool<T>
    {
        Func<T> generator;
        ConcurrentQueue<T> pool = new ConcurrentQueue<T>();

        public ObjectPool(Func<T> valueGenerator)
        {
            this.generator = valueGenerator;
        }
        
        /// <summary>
        /// Items Put by other threads while the drain runs may or may not end up in the returned
        /// list.
        /// </summary>
        public List<T> ToListAndClear()
        {
            var result = new List<T>();
            T item;
            while (pool.TryDequeue(out item))
            {
                result.Add(item);
            }
            return result;
        }

        public void Put(T value)
        {
            pool.Enqueue(value);
        }

        public T Get()
        {
            T value;
            // The pool has no size limit and Get never blocks: an empty pool just calls the
            // generator.
            if (!pool.TryDequeue(out value))
            {
                value = generator();
            }

            return value;
        }
    }
}
