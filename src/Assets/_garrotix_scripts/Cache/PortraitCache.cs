/*
 * Loads portrait pools once and serves them by name. Load runs as a coroutine: it reads a
 * table-of-contents text asset that lists pool asset names, one per line, then loads each listed
 * pool in turn from Resources. Each pool is stored under its own asset name, which may differ from
 * the name in the list. Get returns null until loading has begun and for any unknown key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using System.Text;

namespace GARROTIX
{
    public static class PortraitCache
    {
        private static Dictionary<string, PortraitPool> pools = null;

        public static IEnumerator Load()
        {
            // pools is non-null only after Load has started, so this check keeps a second call
            // from loading again.
            if (pools != null)
            {
                Debug.LogWarning("[PortraitCache] Portraits already loaded.");
                yield break;
            }

            // The dictionary is created before any pool arrives, so Get run during loading sees
            // only the pools loaded so far.
            pools = new Dictionary<string, PortraitPool>();

            ResourceRequest tocAssetRequest = Resources.LoadAsync("Portraits/Pools/ToC");
            yield return tocAssetRequest;
            TextAsset toc = tocAssetRequest.asset as TextAsset;

            string tocContents = Encoding.UTF8.GetString(toc.bytes);
            // Splitting on both CR and LF and dropping empty entries means LF and CRLF line
            // endings both work, and blank lines are skipped.
            string[] files = tocContents.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < files.Length; i++)
            {
                ResourceRequest poolRequest = Resources.LoadAsync("Portraits/Pools/" + files[i]);
                yield return poolRequest;

                PortraitPool pool = poolRequest.asset as PortraitPool;
                // If two pools share a name, the one loaded later replaces the earlier one.
                pools[pool.name] = pool;
            }
        }
        
        public static PortraitPool Get(string key)
        {
            if (pools == null)
                return null;

            if (!pools.ContainsKey(key))
                return null;

            return pools[key];
        }
    }
}
