// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (object pools).
using System.Collections.Generic;

namespace Quasar.GameUtils.Logic
{
    /// <summary>
    /// One pool of reusable instances per type.
    /// </summary>
    public static class Pool<T> where T : class, new()
    {
        private static readonly Stack<T> items = new Stack<T>();

        public static T Fetch()
        {
            return items.Count > 0 ? items.Pop() : new T();
        }

        public static void Insert(T item)
        {
            items.Push(item);
        }
    }
}

namespace Quasar.Global
{
    public interface ICreator<T>
    {
        T Create();
    }

    /// <summary>
    /// A pool whose items are made by a creator when the pool is empty.
    /// </summary>
    public class CustomPool<T>
    {
        private readonly ICreator<T> creator;
        private readonly Stack<T> items;

        /// <summary>
        /// Items are created lazily, on Fetch.
        /// </summary>
        public CustomPool(ICreator<T> creator, int initialCount)
        {
            this.creator = creator;
            items = new Stack<T>(initialCount);
        }

        public T Fetch()
        {
            return items.Count > 0 ? items.Pop() : creator.Create();
        }

        public void Insert(T item)
        {
            items.Push(item);
        }
    }
}
