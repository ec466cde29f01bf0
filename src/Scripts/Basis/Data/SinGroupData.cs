/*
 * A named bucket collecting the SinData entries that share one group id.
 */
using System.Collections.Generic;

namespace GARROTIX
{
    public class SinGroupData
    {
        public string id;

        public List<SinData> sins;

        public SinGroupData(string id)
        {
            this.id = id;
            sins = new List<SinData>();
        }
    }
}
