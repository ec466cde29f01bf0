// Stand-in for mXparser (org.mariuszgromada.math.mxparser, written from the game's calls): named Arguments and an Expression
// evaluated by a recursive-descent parser: numbers, arguments, + - * / ^, unary minus, parentheses, comparisons
// (= == <> != ~= < <= > >=), && || ~ (and & |); true is 1, false 0; NaN on bad syntax or an unknown name.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace org.mariuszgromada.math.mxparser
{
    public class Argument
    {
        readonly string name;
        double value;

        public Argument(string argumentName, double argumentValue) { name = argumentName; value = argumentValue; }
        public string getArgumentName() => name;
        public double getArgumentValue() => value;
        public void setArgumentValue(double argumentValue) => value = argumentValue;
    }

    public class Expression
    {
        string text;
        string error = "";
        readonly List<Argument> args = new List<Argument>();

        public Expression(string expressionString = "", params Argument[] arguments) { text = expressionString; addArguments(arguments); }

        public void setExpressionString(string expressionString) => text = expressionString;
        public string getExpressionString() => text;
        public void addArguments(params Argument[] arguments) { foreach (var a in arguments) if (a != null) args.Add(a); }
        public void removeArguments(params string[] argumentNames) => args.RemoveAll(a => Array.IndexOf(argumentNames, a.getArgumentName()) >= 0);
        public void removeArguments(params Argument[] arguments) => args.RemoveAll(a => Array.IndexOf(arguments, a) >= 0);
        public Argument getArgument(string argumentName) => args.Find(a => a.getArgumentName() == argumentName);
        public bool checkSyntax() { calculate(); return error.Length == 0; }
        public string getErrorMessage() => error;

        public double calculate()
        {
            try
            {
                var p = new Parser(text ?? "", this);
                double v = p.Run();
                error = "";
                return v;
            }
            catch (FormatException e)
            {
                error = e.Message;
                return double.NaN;
            }
        }

        sealed class Parser
        {
            readonly string s;
            readonly Expression e;
            int p;

            internal Parser(string s, Expression e) { this.s = s; this.e = e; }

            internal double Run()
            {
                double v = Or();
                Skip();
                if (p < s.Length) throw Error("unexpected '" + s[p] + "'");
                return v;
            }

            Exception Error(string what) => new FormatException("[" + s + "] at " + p + ": " + what);

            void Skip() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

            bool Op(string op)
            {
                Skip();
                if (string.CompareOrdinal(s, p, op, 0, op.Length) != 0) return false;
                p += op.Length;
                return true;
            }

            static double Logic(double a, double b, Func<bool, bool, bool> f) =>
                double.IsNaN(a) || double.IsNaN(b) ? double.NaN : f(a != 0, b != 0) ? 1 : 0;

            static double Compare(double a, double b, Func<double, double, bool> f) =>
                double.IsNaN(a) || double.IsNaN(b) ? double.NaN : f(a, b) ? 1 : 0;

            static bool Eq(double a, double b) => a == b || Math.Abs(a - b) <= 1e-12 * Math.Max(Math.Abs(a), Math.Abs(b));

            double Or()
            {
                double a = And();
                while (Op("||") || Op("|")) { double b = And(); a = Logic(a, b, (x, y) => x || y); }
                return a;
            }

            double And()
            {
                double a = Not();
                while (Op("&&") || Op("&")) { double b = Not(); a = Logic(a, b, (x, y) => x && y); }
                return a;
            }

            double Not()
            {
                Skip();
                if (p < s.Length && s[p] == '~' && !(p + 1 < s.Length && s[p + 1] == '='))
                {
                    p++;
                    double v = Not();
                    return double.IsNaN(v) ? v : v == 0 ? 1 : 0;
                }
                return Comparison();
            }

            double Comparison()
            {
                double a = Sum();
                while (true)
                {
                    if (Op("==") || Op("=")) a = Compare(a, Sum(), Eq);
                    else if (Op("<>") || Op("!=") || Op("~=")) a = Compare(a, Sum(), (x, y) => !Eq(x, y));
                    else if (Op("<=")) a = Compare(a, Sum(), (x, y) => x <= y || Eq(x, y));
                    else if (Op(">=")) a = Compare(a, Sum(), (x, y) => x >= y || Eq(x, y));
                    else if (Op("<")) a = Compare(a, Sum(), (x, y) => x < y && !Eq(x, y));
                    else if (Op(">")) a = Compare(a, Sum(), (x, y) => x > y && !Eq(x, y));
                    else return a;
                }
            }

            double Sum()
            {
                double a = Product();
                while (true)
                {
                    if (Op("+")) a += Product();
                    else if (Op("-")) a -= Product();
                    else return a;
                }
            }

            double Product()
            {
                double a = Unary();
                while (true)
                {
                    if (Op("*")) a *= Unary();
                    else if (Op("/")) a /= Unary();
                    else return a;
                }
            }

            double Unary()
            {
                if (Op("-")) return -Unary();
                if (Op("+")) return Unary();
                double b = Primary();
                return Op("^") ? Math.Pow(b, Unary()) : b;
            }

            double Primary()
            {
                Skip();
                if (p >= s.Length) throw Error("unexpected end");
                char c = s[p];
                if (c == '(')
                {
                    p++;
                    double v = Or();
                    if (!Op(")")) throw Error("')' expected");
                    return v;
                }
                int start = p;
                if (char.IsDigit(c) || c == '.')
                {
                    while (p < s.Length && (char.IsDigit(s[p]) || s[p] == '.')) p++;
                    if (p < s.Length && (s[p] == 'e' || s[p] == 'E'))
                    {
                        int q = p + 1;
                        if (q < s.Length && (s[q] == '+' || s[q] == '-')) q++;
                        if (q < s.Length && char.IsDigit(s[q])) { p = q; while (p < s.Length && char.IsDigit(s[p])) p++; }
                    }
                    if (!double.TryParse(s.Substring(start, p - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                        throw Error("bad number");
                    return d;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_')) p++;
                    string name = s.Substring(start, p - start);
                    Argument a = e.getArgument(name);
                    // Only names added as arguments resolve in this stub, so built-in constants
                    // and functions such as pi or sin(x) make calculate return NaN, while mXparser
                    // knows them.
                    if (a == null) throw Error("unknown name '" + name + "'");
                    return a.getArgumentValue();
                }
                throw Error("unexpected '" + c + "'");
            }
        }
    }
}
