// Stand-in for fgCSVReader (written from the game's calls): splits CSV text into records of cells and hands each to a delegate;
// quoted cells may hold commas, doubled quotes and line breaks; CRLF or LF; blank lines are skipped.
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class fgCSVReader
{
    public delegate void ReadLineDelegate(int line_index, List<string> line);

    public static void LoadFromFile(string file_name, ReadLineDelegate line_reader) => LoadFromString(File.ReadAllText(file_name), line_reader);

    public static void LoadFromString(string file_contents, ReadLineDelegate line_reader)
    {
        string s = file_contents ?? "";
        int p = s.Length > 0 && s[0] == '\uFEFF' ? 1 : 0, index = 0;
        var cell = new StringBuilder();
        var line = new List<string>();
        bool quoted = false, any = false;
        void EndLine()
        {
            if (any) { line.Add(cell.ToString()); line_reader(index++, line); line = new List<string>(); }
            cell.Clear();
            any = false;
        }
        while (p < s.Length)
        {
            char c = s[p++];
            if (quoted)
            {
                if (c == '"' && p < s.Length && s[p] == '"') { cell.Append('"'); p++; }
                else if (c == '"') quoted = false;
                else if (c == '\r' && p < s.Length && s[p] == '\n') { cell.Append('\n'); p++; }
                else cell.Append(c);
            }
            else if (c == '"' && cell.Length == 0) quoted = any = true;
            else if (c == ',') { line.Add(cell.ToString()); cell.Clear(); any = true; }
            else if (c == '\r' || c == '\n')
            {
                if (c == '\r' && p < s.Length && s[p] == '\n') p++;
                EndLine();
            }
            else { cell.Append(c); any = true; }
        }
        EndLine();
    }
}
