/*
 * A purse entry: a description, a signed amount, an optional category and a start flag, with JSON
 * round-tripping. ToJSON leaves out an empty category, so FromJSON can read the category back as
 * missing.
 */
using SimpleJSON;

namespace GARROTIX
{
	public struct Transaction {
        public string description;
		public int delta;
        public string category;
        public bool isStart;

		public JSONNode ToJSON()
		{
			JSONNode node = new JSONClass ();
			node ["description"] = description;
			node ["delta"].AsInt = delta;
            if (!string.IsNullOrEmpty(category)) { node["category"] = category; }
			node ["isStart"].AsBool = isStart;
			return node;
		}

		public void FromJSON(JSONNode root)
		{
			description = root ["description"];
			delta = root ["delta"].AsInt;
            category = root["category"];
			isStart = root ["isStart"].AsBool;
        }
		
	}
}
