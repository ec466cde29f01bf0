/*
 * Loads sound pools once and serves them by name, the same way the portrait cache does, but from
 * the sound pool folder. Load is a coroutine that reads a table-of-contents text asset and loads
 * each listed pool in turn from Resources. Get looks pools up by asset name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Text;
namespace GARROTIX
{
    public static class SoundCache
    {
        private static Dictionary<string, SoundPool> pools = null;

        public static IEnumerator Load()
        {
            if (pools != null)
            {
                Debug.LogWarning("[SoundCache] Sounds already loaded.");
                yield break;
            }

            // Created before loading finishes, so a second Load call made during loading takes the
            // warning path, and Get sees only the pools loaded so far.
            pools = new Dictionary<string, SoundPool>();

            ResourceRequest tocAssetRequest = Resources.LoadAsync("Sounds/Pools/ToC");
            yield return tocAssetRequest;
            TextAsset toc = tocAssetRequest.asset as TextAsset;

            string tocContents = Encoding.UTF8.GetString(toc.bytes);
            string[] files = tocContents.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < files.Length; i++)
            {
                ResourceRequest poolRequest = Resources.LoadAsync("Sounds/Pools/" + files[i]);
                yield return poolRequest;

                SoundPool pool = poolRequest.asset as SoundPool;
                // Pools are keyed by their asset name, and a later pool with the same name
                // replaces an earlier one.
                pools[pool.name] = pool;
            }
        }

        public static SoundPool Get(string key)
        {
            if (!pools.ContainsKey(key))
                return null;

            return pools[key];
        }
    }
}
