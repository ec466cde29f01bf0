/*
 * Keeps a static list of updaters in registration order. Check asks each updater in turn about the
 * saved version and save JSON. It stops at the first one that returns false, logs it and refuses
 * the save. With no updaters, every save passes. Register does not check for duplicates, so an
 * updater registered twice is asked twice.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace SOLDANO
{
    /* The registered updaters, run in order on a loaded save; one refusal refuses the save. */
    public static class VersionUpdateHandler
    {
        private static List<IVersionUpdater> updaters = new List<IVersionUpdater>();

        public static void Clear()
        {
            updaters.Clear();
        }

        public static void Register(IVersionUpdater updater)
        {
            updaters.Add(updater);
        }

        public static bool Check(VersionInfo savedVersion, JSONNode saveRoot)
        {
            for (int i = 0; i < updaters.Count; i++)
            {
                if (!updaters[i].Check(savedVersion, saveRoot))
                {
                    Debug.LogWarning("[VersionUpdateHandler] Save of version " + savedVersion + " refused by " + updaters[i].version + ".");
                    return false;
                }
            }
            return true;
        }
    }
}
