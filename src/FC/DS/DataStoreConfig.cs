using System.Collections.Generic;

namespace FC.DS
{
    /// <summary>
    /// config/DataStore: the global stores the game reads, made before anything starts.
    /// </summary>
    public class DataStoreConfig
    {
        public class StoreInfo
        {
            public string id;
        }

        public List<StoreInfo> stores;
    }
}
