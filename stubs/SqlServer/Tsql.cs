// The small part of T-SQL this site sends, rewritten for MariaDB (see the comment at the top of Program.cs).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

static class Tsql
{
    /// <summary>Puts parameter values into the statement as literals: whole @names only, never inside '...'.</summary>
    public static string Bind(string sql, IDictionary<string, object> values)
    {
        var sb = new StringBuilder();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (c == '\'' || c == '[')
            {
                int end = c == '\'' ? EndOfLiteral(sql, i) : EndOfBracket(sql, i);
                sb.Append(sql, i, end - i);
                i = end;
            }
            else if (c == '@' && i + 1 < sql.Length && IsWord(sql[i + 1]) && (i == 0 || sql[i - 1] != '@'))
            {
                int end = i + 1;
                while (end < sql.Length && IsWord(sql[end])) end++;
                string name = sql.Substring(i, end - i);
                sb.Append(values.TryGetValue(name, out object v) ? Literal(v) : name);
                i = end;
            }
            else
            {
                sb.Append(c);
                i++;
            }
        }
        return sb.ToString();
    }

    static string Literal(object v) =>
        v == null ? "NULL" : v is Num n ? n.Text : "'" + ((string)v).Replace("'", "''") + "'";

    static readonly Regex Exec = new Regex(
        @"^\s*(?:exec(?:ute)?\s+(?:\[(?<name>(?:[^\]]|\]\])+)\]|(?<name>\w+))|\[(?<name>(?:[^\]]|\]\])+)\])(?<args>.*)$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static readonly Regex GetDate = new Regex(@"\bgetdate\s*\(\s*\)", RegexOptions.IgnoreCase);
    static readonly Regex Convert120 = new Regex(
        @"\bconvert\s*\(\s*varchar\s*\(\s*10\s*\)\s*,\s*([^,()]+?)\s*,\s*120\s*\)", RegexOptions.IgnoreCase);
    static readonly Regex DeleteWithoutFrom = new Regex(@"^(\s*delete)\s+(?!from\b)", RegexOptions.IgnoreCase);

    /// <summary>
    /// EXEC [p] a,b / EXEC p a / [p] a,b at the start become CALL p(a,b,NULL...) (padded to the procedure's
    /// parameter count); otherwise [name] becomes `name`, getdate() now(), convert(varchar(10),x,120)
    /// date_format(x,'%Y-%m-%d') and "delete t where" "delete from t where", all outside string literals.
    /// </summary>
    public static string Translate(string sql, Func<string, int> parameterCount)
    {
        Match m = Exec.Match(sql);
        if (m.Success)
        {
            string name = m.Groups["name"].Value.Replace("]]", "]");
            var args = SplitArguments(m.Groups["args"].Value.Trim().TrimEnd(';').Trim());
            for (int n = parameterCount(name); args.Count < n; ) args.Add("NULL");
            return "CALL " + Quote(name) + "(" + string.Join(",", args) + ")";
        }
        var sb = new StringBuilder();
        var code = new StringBuilder();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (c == '\'')
            {
                sb.Append(Rewrite(code.ToString()));
                code.Clear();
                int end = EndOfLiteral(sql, i);
                sb.Append(sql, i, end - i);
                i = end;
            }
            else if (c == '[')
            {
                int end = EndOfBracket(sql, i);
                string inner = sql.Substring(i + 1, Math.Max(0, end - i - 2)).Replace("]]", "]");
                code.Append(Quote(inner));
                i = end;
            }
            else
            {
                code.Append(c);
                i++;
            }
        }
        sb.Append(Rewrite(code.ToString()));
        return DeleteWithoutFrom.Replace(sb.ToString(), "$1 from ");
    }

    static string Rewrite(string code)
    {
        code = GetDate.Replace(code, "now()");
        return Convert120.Replace(code, "date_format($1,'%Y-%m-%d')");
    }

    static string Quote(string name) => "`" + name.Replace("`", "``") + "`";

    /// <summary>Splits "a, 'b,c', 3" at the commas outside string literals.</summary>
    static List<string> SplitArguments(string args)
    {
        var list = new List<string>();
        if (args.Length == 0) return list;
        int start = 0, i = 0;
        while (i < args.Length)
        {
            if (args[i] == '\'') i = EndOfLiteral(args, i);
            else if (args[i] == ',') { list.Add(args.Substring(start, i - start).Trim()); start = ++i; }
            else i++;
        }
        list.Add(args.Substring(start).Trim());
        return list;
    }

    /// <summary>Index just past the literal starting at quote (a doubled '' stays inside it).</summary>
    static int EndOfLiteral(string s, int quote)
    {
        int i = quote + 1;
        while (i < s.Length)
        {
            if (s[i] != '\'') i++;
            else if (i + 1 < s.Length && s[i + 1] == '\'') i += 2;
            else return i + 1;
        }
        return s.Length;
    }

    /// <summary>Index just past the [identifier] starting at bracket (a doubled ]] stays inside it).</summary>
    static int EndOfBracket(string s, int bracket)
    {
        int i = bracket + 1;
        while (i < s.Length)
        {
            if (s[i] != ']') i++;
            else if (i + 1 < s.Length && s[i + 1] == ']') i += 2;
            else return i + 1;
        }
        return s.Length;
    }

    static bool IsWord(char c) => char.IsLetterOrDigit(c) || c == '_';
}
