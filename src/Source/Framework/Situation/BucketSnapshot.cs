/*
 * Holds three parallel arrays of one length, one entry per bucket item: its type, id and weight.
 */
using UnityEngine;

namespace GARROTIX
{
    public class BucketSnapshot
    {
        public ISituation.Type[] types;
        public string[] ids;
        public int[] weights;

        public BucketSnapshot(int count)
        {
            types = new ISituation.Type[count];
            ids = new string[count];
            weights = new int[count];
        }
    }
}
