// A stand-in for OSIsoft's PI AF SDK, with no PI AF Server behind it: only the members that
// src/TibcoPI.cs, the example and the tests call. Nothing here connects to anything.

namespace OSIsoft.AF
{
    public class PISystem
    {
        public PIConnectionInfo ConnectionInfo { get; } = new PIConnectionInfo();

        public AFDatabases Databases { get; } = new AFDatabases();

        public void Refresh()
        {
        }
    }

    public class PIConnectionInfo
    {
        public bool IsConnected { get; }
    }

    public class AFDatabases
    {
        /// <summary>
        /// Null until a database is set on it.
        /// </summary>
        public AFDatabase DefaultDatabase { get; set; }
    }

    public class AFDatabase
    {
    }
}

namespace OSIsoft.AF.Asset
{
    using OSIsoft.AF.Time;

    public class AFValue
    {
        public AFValue(object value, AFTime timeStamp)
        {
            Value = value;
        }

        public object Value { get; }
    }
}

namespace OSIsoft.AF.Time
{
    public struct AFTime
    {
    }
}

namespace OSIsoft.AF.Data
{
}

namespace OSIsoft.AF.UnitsOfMeasure
{
}
