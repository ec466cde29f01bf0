/*
 * Holds named numbers for mxparser expressions in two maps, variables and constants. Evaluate
 * builds a fresh Expression on each call from both maps, and the JSON cache saves and restores the
 * variables only.
 */
using System.Collections.Generic;
using SimpleJSON;
using org.mariuszgromada.math.mxparser;

namespace LORNEREX
{
    public class EvalEngine
    {
        private Dictionary<string, Argument> variables = new Dictionary<string, Argument>();
        private Dictionary<string, Argument> constants = new Dictionary<string, Argument>();

        public void SetVariable(string name, double value)
        {
            // An existing variable keeps its Argument object, so one obtained earlier from
            // GetVariable sees the new value.
            Argument arg = this.GetVariable(name);
            if (arg != null)
                arg.setArgumentValue(value);
            else
                this.variables[name] = new Argument(name, value);
        }

        public void SetConstant(string name, double value)
        {
            // A constant is replaced by a new Argument on every call, so the last value given for
            // a name wins.
            this.constants[name] = new Argument(name, value);
        }

        public Argument GetVariable(string name)
        {
            Argument arg;
            return this.variables.TryGetValue(name, out arg) ? arg : null;
        }

        /* Variables shadow constants of the same name; NaN on bad syntax or an unknown name. */
        public double Evaluate(string expression)
        {
            Dictionary<string, Argument> args = new Dictionary<string, Argument>(this.constants);
            // Variables are copied over the constants: with constant x = 1 and variable x = 5, "x
            // + 1" gives 6.
            foreach (KeyValuePair<string, Argument> pair in this.variables)
                args[pair.Key] = pair.Value;
            return new Expression(expression, new List<Argument>(args.Values).ToArray()).calculate();
        }

        /* The variables (not the constants, which the context attaches anew) as [{name, value}]. */
        public JSONNode GetJSONCache()
        {
            JSONArray cache = new JSONArray();
            foreach (Argument arg in this.variables.Values)
            {
                JSONClass entry = new JSONClass();
                entry["name"] = arg.getArgumentName();
                // Values are stored as float, so a double such as 0.1 comes back from
                // LoadJSONCache rounded to float precision.
                entry["value"].AsFloat = (float)arg.getArgumentValue();
                cache.Add(entry);
            }
            return cache;
        }

        public void LoadJSONCache(JSONNode cache)
        {
            if (cache == null)
                return;

            // Variables that are missing from the cache do not survive a load.
            this.variables.Clear();
            JSONArray entries = cache.AsArray;
            for (int i = 0; i < entries.Count; i++)
                this.SetVariable(entries[i]["name"], entries[i]["value"].AsFloat);
        }
    }
}
