/*
 * Compares versions by splitting each build string on dots and comparing the parts as integers,
 * left to right. A missing or non-numeric part counts as 0, and a null build counts as empty.
 * buildNumber decides only when every part ties. Example: "1.10" is above "1.9" because 10 > 9,
 * and "1.0" ties with "1", so (1.0, 5) < (1, 7).
 */
using System;

namespace SOLDANO
{
    /* A build ("1.1") and its build number, as written in the save; ordered by build, then number. */
    public class VersionInfo
    {
        public string build;
        public int buildNumber;

        public VersionInfo(string build, int buildNumber)
        {
            this.build = build;
            this.buildNumber = buildNumber;
        }

        public static bool operator <(VersionInfo a, VersionInfo b) { return Compare(a, b) < 0; }
        public static bool operator >(VersionInfo a, VersionInfo b) { return Compare(a, b) > 0; }

        private static int Compare(VersionInfo a, VersionInfo b)
        {
            string[] x = (a.build ?? string.Empty).Split('.');
            string[] y = (b.build ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int c = Part(x, i).CompareTo(Part(y, i));
                if (c != 0)
                    return c;
            }
            return a.buildNumber.CompareTo(b.buildNumber);
        }

        private static int Part(string[] parts, int i)
        {
            int n;
            return i < parts.Length && int.TryParse(parts[i], out n) ? n : 0;
        }

        public override string ToString()
        {
            return build + " (" + buildNumber + ")";
        }
    }
}
