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
                Shuffle();
                next = 0;
            }
            return items[next++];
        }

        private void Shuffle()
        {
            for (int i = items.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = items[i];
                items[i] = items[j];
                items[j] = swap;
            }
        }
    }
}
