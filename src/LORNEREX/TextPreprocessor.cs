/*
 * Run finds every $name$ with a regex and replaces it through a callback: the wildcard of that
 * name if there is one, otherwise the name evaluated as an expression. A name that evaluates to
 * NaN, or any name when there is no evaluator, stays as written, dollar signs included.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LORNEREX
{
    /* Replaces $name$ in card texts: a wildcard of that name, else the value of that variable or constant. */
    public class TextPreprocessor
    {
        public Dictionary<string, string> wildcards = new Dictionary<string, string>();

        private EvalEngine evaluator;

        public TextPreprocessor(EvalEngine evaluator)
        {
            this.evaluator = evaluator;
        }

        public string Run(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return Regex.Replace(text, @"\$(\w+)\$", match =>
            {
                string value;
                if (this.wildcards.TryGetValue(match.Groups[1].Value, out value))
                    return value;

                double number = this.evaluator != null ? this.evaluator.Evaluate(match.Groups[1].Value) : double.NaN;
                // Numbers print in the invariant culture, so for example 2.5 becomes "2.5" in any
                // locale.
                return double.IsNaN(number) ? match.Value : number.ToString(CultureInfo.InvariantCulture);
            });
        }
    }
}
