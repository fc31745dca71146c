// Stand-in for Windows' WMI (System.Management) for running under Mono, whose own
// System.Management only throws NotImplementedException. Answers queries from the text
// file named by the environment variable WMI_STANDIN (no variable or no file: no objects),
// read afresh on each Get(). One object a line: the class, then |Name=Value pairs in order;
// a value with commas is a string array. Blank lines and lines starting with '#' are skipped.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class SelectQuery
    {
        public SelectQuery(string className) : this(className, null)
        {
        }

        public SelectQuery(string className, string condition)
        {
            ClassName = className;
            Condition = condition;
        }

        public string ClassName { get; private set; }

        public string Condition { get; private set; }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly SelectQuery query;

        public ManagementObjectSearcher(string queryString)
        {
            // Only "select * from CLASS", as the project writes it
            Match m = Regex.Match(queryString, @"^\s*select\s+\*\s+from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            // Unlike WMI, which takes any WQL query text, anything other than "select * from
            // CLASS" throws ArgumentException here, as soon as the searcher is built.
            if (!m.Success)
            {
                throw new ArgumentException("Query not understood by the WMI stand-in: " + queryString);
            }
            query = new SelectQuery(m.Groups[1].Value);
        }

        public ManagementObjectSearcher(SelectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            string propName = null;
            string propValue = null;
            if (!string.IsNullOrEmpty(query.Condition))
            {
                // Only "Prop = 'value'"
                Match m = Regex.Match(query.Condition, @"^\s*(\w+)\s*=\s*'([^']*)'\s*$");
                // Only a single equality test on one property is understood; real WQL conditions
                // with AND, LIKE or other operators throw ArgumentException here.
                if (!m.Success)
                {
                    throw new ArgumentException("Condition not understood by the WMI stand-in: " + query.Condition);
                }
                propName = m.Groups[1].Value;
                propValue = m.Groups[2].Value;
            }

            List<ManagementBaseObject> found = new List<ManagementBaseObject>();
            string file = Environment.GetEnvironmentVariable("WMI_STANDIN");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return new ManagementObjectCollection(found);
            }
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split('|');
                if (!string.Equals(parts[0].Trim(), query.ClassName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                ManagementObject obj = new ManagementObject();
                for (int i = 1; i < parts.Length; i++)
                {
                    int eq = parts[i].IndexOf('=');
                    if (eq < 0)
                    {
                        continue;
                    }
                    string value = parts[i].Substring(eq + 1);
                    // Each value stays a string or string array, where WMI returns typed values
                    // such as integers and booleans.
                    obj.properties.Add(new PropertyData(parts[i].Substring(0, eq),
                        value.Contains(",") ? (object)value.Split(',') : value));
                }
                // WMI compares strings without regard to case
                if (propName == null || string.Equals(Convert.ToString(obj[propName]), propValue, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(obj);
                }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(objects);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementBaseObject> objects;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> objects)
            {
                this.objects = objects;
            }

            public ManagementBaseObject Current
            {
                get { return objects[index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                index++;
                return index < objects.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal readonly List<PropertyData> properties = new List<PropertyData>();

        internal ManagementBaseObject()
        {
        }

        // A property the line does not have reads null
        public object this[string propertyName]
        {
            // Real WMI throws ManagementException for a property the class does not have, rather
            // than returning null.
            get
            {
                foreach (PropertyData prop in properties)
                {
                    if (string.Equals(prop.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return prop.Value;
                    }
                }
                return null;
            }
        }

        public IEnumerable<PropertyData> Properties
        {
            get { return properties; }
        }

        public object GetPropertyValue(string propertyName)
        {
            return this[propertyName];
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
