/*
 * Asset holding a build's version string, bundle code and beta flag, plus package identifiers for
 * each platform and channel.
 */
using UnityEngine;

namespace SOLDANO
{
    [CreateAssetMenu(menuName = "SOLDANO/Version", fileName = "New VersionInfo")]
    public class Version : ScriptableObject
    {
        public const string androidBetaIdentifier = "com.DalvaZo.ForgiveMeFather";
        public const string androidReleaseIdentifier = "com.dalvazo.fmfgame";

        public const string iosBetaIdentifier = "com.dalvazo.forgivemefather";
        /// <summary>
        /// The two iOS identifiers hold the same value.
        /// </summary>
        public const string iosReleaseIdentifier = "com.dalvazo.forgivemefather";

        public string build;
        public int bundleCode;
        public bool buildForBeta;
        public override string ToString()
        {
            // For example, build "2.0" with bundle code 7 becomes "2.0 (7)".
            return build + " (" + bundleCode + ")";
        }
    }
}
