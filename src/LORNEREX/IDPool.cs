namespace SOLDANO
{
    public abstract class IDBlock
    {
        public int id;
    }

    /* Hands out ids per type, above every id loaded from data. */
    public static class IDPool<T> where T : IDBlock
    {
        private static int nextID;

        public static int GetNextID()
        {
            return nextID++;
        }

        public static void OnItemLoaded(T item)
        {
            if (item.id >= nextID)
                nextID = item.id + 1;
        }
    }
}
