/*
 * Sets up save-file version migration and checks a loaded save against it. Initialize clears the
 * update handler registry and registers two handlers, so calling it again does not add the
 * handlers twice. Check reads the save's version string and build number and passes them to
 * VersionUpdateHandler.
 */
using UnityEngine;
using SOLDANO;
using SimpleJSON;

namespace GARROTIX
{
    public static class VersionHandler
    {
        private static Game                                         game = null;
        public static void Initialize(Game game)
        {
            VersionHandler.game = game;

            VersionUpdateHandler.Clear();
            VersionUpdateHandler.Register(new Version_1_1_125_Handler());
            VersionUpdateHandler.Register(new Version_1_1_150_Handler());
        }

        public static bool Check(JSONNode saveRoot)
        {
            // load the build info...
            string buildStr = saveRoot["version"];
            // A missing buildNumber reads as 0 through AsInt.
            int buildNum = saveRoot["buildNumber"].AsInt;
            VersionInfo info = new VersionInfo(buildStr, buildNum);

            if (!VersionUpdateHandler.Check(info, saveRoot))
                return false;

            return true;
        }
    }
}
