using SimpleJSON;

namespace SOLDANO
{
    /* Checks a save of an older version against this version: false refuses it; it may migrate saveRoot. */
    public abstract class IVersionUpdater
    {
        public VersionInfo version;

        public abstract bool Check(VersionInfo savedVersion, JSONNode saveRoot);
    }
}
