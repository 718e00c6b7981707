using System.Collections.Generic;

namespace FC.DS
{
    /// <summary>
    /// A store path split into its steps: "" is the root, "a.b" walks names, "list[3].c" walks an
    /// index. A step is a name (string) or an index (int).
    /// </summary>
    public static class DataPath
    {
        public static List<object> Split(string path)
        {
            List<object> steps = new List<object>();
            if (string.IsNullOrEmpty(path))
            {
                return steps;
            }
            foreach (string part in path.Split('.'))
            {
                string rest = part;
                int open = rest.IndexOf('[');
                string name = open < 0 ? rest : rest.Substring(0, open);
                if (name.Length > 0)
                {
                    steps.Add(name);
                }
                while (open >= 0)
                {
                    int close = rest.IndexOf(']', open);
                    steps.Add(int.Parse(rest.Substring(open + 1, close - open - 1)));
                    rest = rest.Substring(close + 1);
                    open = rest.IndexOf('[');
                }
            }
            return steps;
        }

        /// <summary>
        /// True when one path lies on the other: a change at either reaches a reader of the other.
        /// </summary>
        public static bool Related(string a, string b)
        {
            List<object> x = Split(a);
            List<object> y = Split(b);
            int n = System.Math.Min(x.Count, y.Count);
            for (int i = 0; i < n; i++)
            {
                if (!x[i].Equals(y[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
