using System;
using System.Collections.Generic;

namespace SocketCommon
{
    /// <summary>
    /// A thread-safe pool of reusable objects; an empty pool makes a new one with its factory.
    /// </summary>
    public class ObjectPool<T>
    {
        Stack<T> objects = new Stack<T>();
        Func<T> objectGenerator;

        public ObjectPool(Func<T> _objectGenerator)
        {
            objectGenerator = _objectGenerator;
        }

        public void InitObjectPool(int _count)
        {
            for (int i = 0; i < _count; i++)
                PutObject(objectGenerator());
        }

        public T GetObject()
        {
            lock (objects)
            {
                if (objects.Count > 0)
                    return objects.Pop();
            }
            return objectGenerator();
        }

        public void PutObject(T _item)
        {
            lock (objects)
            {
                objects.Push(_item);
            }
        }
    }
}
