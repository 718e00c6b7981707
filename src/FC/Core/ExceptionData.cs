using System;

namespace FC
{
    /// <summary>
    /// An exception caught by the framework, emitted as "systemException".
    /// </summary>
    public class ExceptionData
    {
        public Exception ex;
        public string type;
        public string json;
        public bool restart;
    }
}
