// Stand-in for WMI (System.Management) on this machine, where no WMI service runs: only the
// members that Root's pcWMI and pcDirFile call. Win32Provider.cs answers from this machine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    // Credentials are kept and not used: every answer is about this machine.
    public class ConnectionOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class ManagementScope
    {
        /// <summary>
        /// The path and options are ignored here, so queries run against this machine; WMI connects
        /// to the machine and namespace the path names.
        /// </summary>
        public ManagementScope(string path, ConnectionOptions options)
        {
        }
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            ClassName = path;
        }

        public string ClassName { get; private set; }
    }

    public class ObjectGetOptions
    {
        public ObjectGetOptions(object context, TimeSpan timeout, bool useAmendedQualifiers)
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; private set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string query) : base(query)
        {
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Win32Provider.Select(query.QueryString));
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            this.owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get { return new PropertyData(owner[propertyName]); }
        }
    }

    // Property names are matched without regard to case, as WMI does.
    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; private set; }

        public object this[string propertyName]
        {
            // A property never set throws KeyNotFoundException in this stub, where WMI throws
            // ManagementException.
            get { return Values[propertyName]; }
            set { Values[propertyName] = value; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(this); }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className) : base(className)
        {
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            // The args array is ignored and no in-parameters are passed, unlike WMI, which passes
            // the array as the method's in-parameters.
            return Win32Provider.Invoke(this, methodName, null)["returnValue"];
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : base(path)
        {
        }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(path.ClassName)
        {
            Scope = scope;
        }

        public ManagementScope Scope { get; set; }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            // This object starts empty, while WMI's holds the method's declared parameters.
            return new ManagementBaseObject("__PARAMETERS");
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            return Win32Provider.Invoke(this, methodName, inParameters);
        }
    }
}
