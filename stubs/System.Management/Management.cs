// A stand-in for Windows Management Instrumentation (WMI), Windows' management service, which does
// not run off Windows. It holds only the members that SystemInfoCollector calls and answers from a
// repository file named by the environment variable WMI_REPOSITORY, read at each query:
//
//   [Win32_Printer]          starts a new instance of that class
//   Name=Office HP           sets one of its properties (the text after the first '=', trimmed)
//   # a comment              skipped, like blank lines
//
// Class names, property names and string comparisons ignore case, as in WQL.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        // SELECT * | p1, p2, ... FROM Class [WHERE Prop = number | 'text with \\ and \' escapes']
        private static readonly Regex Wql = new Regex(
            @"^\s*SELECT\s+(?<props>\*|\w+(\s*,\s*\w+)*)\s+FROM\s+(?<cls>\w+)" +
            @"(\s+WHERE\s+(?<where>\w+)\s*=\s*(?:'(?<text>(?:[^'\\]|\\.)*)'|(?<number>[-+]?\d+(\.\d+)?)))?\s*$",
            RegexOptions.IgnoreCase);

        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public IEnumerable<ManagementObject> Get()
        {
            Match m = Wql.Match(_query ?? "");
            if (!m.Success) throw new ArgumentException("Invalid query: " + _query);

            HashSet<string> selected = null;
            if (m.Groups["props"].Value != "*")
            {
                selected = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string p in m.Groups["props"].Value.Split(',')) selected.Add(p.Trim());
            }

            List<ManagementObject> results = new List<ManagementObject>();
            int index = 0;
            foreach (KeyValuePair<string, Dictionary<string, string>> instance in Repository.Read())
            {
                if (!string.Equals(instance.Key, m.Groups["cls"].Value, StringComparison.OrdinalIgnoreCase)) continue;
                if (!m.Groups["where"].Success || Matches(instance.Value, m))
                    results.Add(new ManagementObject(instance.Key, index, instance.Value, selected));
                index++;
            }
            return results;
        }

        private static bool Matches(Dictionary<string, string> props, Match m)
        {
            string value;
            if (!props.TryGetValue(m.Groups["where"].Value, out value)) return false;
            if (m.Groups["text"].Success)
            {
                string text = Regex.Replace(m.Groups["text"].Value, @"\\([\\'])", "$1");
                return string.Equals(value, text, StringComparison.OrdinalIgnoreCase);
            }
            double a, b;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out a) &&
                   double.TryParse(m.Groups["number"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out b) &&
                   a == b;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly string _className;
        // This instance's place among the instances of its class in the repository file.
        private readonly int _index;
        private readonly Dictionary<string, string> _props;
        // Null when the query selected every property.
        private readonly HashSet<string> _selected;

        internal ManagementObject(string className, int index, Dictionary<string, string> props, HashSet<string> selected)
        {
            _className = className;
            _index = index;
            _props = props;
            _selected = selected;
        }

        public object this[string propertyName]
        {
            get
            {
                if (_selected != null && !_selected.Contains(propertyName))
                    throw new ArgumentException("Not found: " + propertyName);
                string value;
                return _props.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            if (!string.Equals(methodName, "SetDefaultPrinter", StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(_className, "Win32_Printer", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Not supported: " + _className + "." + methodName);
            Repository.SetDefaultPrinter(_index);
            return 0;
        }
    }

    public static class ManagementDateTimeConverter
    {
        // CIM datetime: yyyyMMddHHmmss.ffffff, then a sign and the offset from UTC in minutes.
        public static DateTime ToDateTime(string dmtfDate)
        {
            if (dmtfDate == null || !Regex.IsMatch(dmtfDate, @"^\d{14}\.\d{6}[+-]\d{3}$"))
                throw new ArgumentOutOfRangeException("dmtfDate");
            return DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
        }
    }

    internal static class Repository
    {
        private static string FilePath()
        {
            string path = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(path)) throw new InvalidOperationException("WMI_REPOSITORY is not set");
            return path;
        }

        // The class name of a "[Class]" line, or null for any other line.
        private static string Header(string line)
        {
            string t = line.Trim();
            return t.Length > 1 && t[0] == '[' && t[t.Length - 1] == ']' ? t.Substring(1, t.Length - 2).Trim() : null;
        }

        // The property name of a "Property=Value" line, or null for a blank line or a comment.
        private static string PropertyName(string line, out string value)
        {
            string t = line.Trim();
            int eq = t.IndexOf('=');
            value = eq > 0 ? t.Substring(eq + 1).Trim() : null;
            return eq > 0 && t[0] != '#' ? t.Substring(0, eq).Trim() : null;
        }

        internal static List<KeyValuePair<string, Dictionary<string, string>>> Read()
        {
            List<KeyValuePair<string, Dictionary<string, string>>> instances = new List<KeyValuePair<string, Dictionary<string, string>>>();
            foreach (string line in File.ReadAllLines(FilePath()))
            {
                string cls = Header(line), value, name = PropertyName(line, out value);
                if (cls != null)
                    instances.Add(new KeyValuePair<string, Dictionary<string, string>>(cls, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)));
                else if (name != null && instances.Count > 0)
                    instances[instances.Count - 1].Value[name] = value;
            }
            return instances;
        }

        // Rewrites the file so that the printer at printerIndex has Default=TRUE and every other
        // Win32_Printer Default=FALSE; a printer without a Default line gets one.
        internal static void SetDefaultPrinter(int printerIndex)
        {
            string path = FilePath();
            List<string> output = new List<string>();
            int printer = -1;
            bool inPrinter = false, written = false;
            foreach (string line in File.ReadAllLines(path))
            {
                string cls = Header(line), value;
                if (cls != null)
                {
                    if (inPrinter && !written) output.Add(DefaultLine(printer == printerIndex));
                    inPrinter = string.Equals(cls, "Win32_Printer", StringComparison.OrdinalIgnoreCase);
                    if (inPrinter) { printer++; written = false; }
                }
                else if (inPrinter && string.Equals(PropertyName(line, out value), "Default", StringComparison.OrdinalIgnoreCase))
                {
                    output.Add(DefaultLine(printer == printerIndex));
                    written = true;
                    continue;
                }
                output.Add(line);
            }
            if (inPrinter && !written) output.Add(DefaultLine(printer == printerIndex));
            File.WriteAllLines(path, output);
        }

        private static string DefaultLine(bool isDefault)
        {
            return "Default=" + (isDefault ? "TRUE" : "FALSE");
        }
    }
}
