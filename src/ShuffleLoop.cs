using System.Collections.Generic;

namespace LanreBex.Utils
{
    /// <summary>
    /// Hands out every item once in a random order, then starts over with a new order.
    /// </summary>
    public class ShuffleLoop<T>
    {
        private List<T> items;
        private int next;

        public ShuffleLoop(List<T> items)
        {
            this.items = new List<T>(items);
            next = items.Count;
        }

        public T Next()
        {
            if (next >= items.Count)
            {
                items.Shuffle();
                next = 0;
            }
            return items[next++];
        }
    }
}
