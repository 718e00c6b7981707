using System;
using System.Collections.Generic;

namespace FC.DS
{
    /// <summary>
    /// Something that reads a store and wants to hear when the data at its path changes.
    /// </summary>
    public interface DataSubscriber
    {
        /// <summary>The store changed at path (null: anywhere) and the path touches the subscriber's.</summary>
        void OnDataStoreChanged(DataStore ds, string path);

        /// <summary>The path the subscriber reads in the store.</summary>
        string SubscribedPath { get; }
    }

    /// <summary>
    /// The stores of the game by name. Subscribers are kept by store name, so a store that is
    /// deleted and created again keeps its readers.
    /// </summary>
    public class DataStoreManager
    {
        private Dictionary<string, DataStore> stores = new Dictionary<string, DataStore>();
        private Dictionary<string, List<DataSubscriber>> subscribers = new Dictionary<string, List<DataSubscriber>>();

        /// <summary>Creates the stores the config names.</summary>
        public DataStoreManager(DataStoreConfig config)
        {
            if (config != null && config.stores != null)
            {
                foreach (DataStoreConfig.StoreInfo info in config.stores)
                {
                    Register(new DataStoreJson(info.id));
                }
            }
        }

        public DataStore GetDataStore(string id)
        {
            DataStore ds;
            return id != null && stores.TryGetValue(id, out ds) ? ds : null;
        }

        public object GetValue(string id, string path)
        {
            DataStore ds = GetDataStore(id);
            return ds == null ? null : ds.GetValue(path);
        }

        public void SetValue<T>(string id, string path, T value)
        {
            DataStore ds = GetDataStore(id);
            if (ds == null)
            {
                ds = CreateDataStoreJson(id);
            }
            ds.SetValue(path, value);
        }

        /// <summary>Adds the store, replacing one of the same name.</summary>
        public void Register(DataStore ds)
        {
            ds.manager = this;
            stores[ds.id] = ds;
        }

        public DataStoreJson CreateDataStoreJson(string id)
        {
            DataStoreJson ds = new DataStoreJson(id);
            Register(ds);
            return ds;
        }

        public DataStoreClass<T> CreateDataStoreClass<T>(string id)
        {
            T data = default(T);
            if (typeof(T).GetConstructor(Type.EmptyTypes) != null)
            {
                data = Activator.CreateInstance<T>();
            }
            DataStoreClass<T> ds = new DataStoreClass<T>(id, data);
            Register(ds);
            return ds;
        }

        public void DeleteDataStore(string id)
        {
            DataStore ds;
            if (stores.TryGetValue(id, out ds))
            {
                ds.manager = null;
                stores.Remove(id);
            }
        }

        /// <summary>Forgets the store's version, so the server sends its contents again.</summary>
        public void clearDataStoreVersion(string id)
        {
            DataStore ds = GetDataStore(id);
            if (ds != null)
            {
                ds.version = 0;
            }
        }

        /// <summary>The versions of the stores that have one, by store name.</summary>
        public Dictionary<string, int> GetVersions()
        {
            Dictionary<string, int> versions = new Dictionary<string, int>();
            foreach (DataStore ds in stores.Values)
            {
                if (ds.version != 0)
                {
                    versions[ds.id] = ds.version;
                }
            }
            return versions;
        }

        public void Subscribe(string id, DataSubscriber subscriber)
        {
            List<DataSubscriber> list;
            if (!subscribers.TryGetValue(id, out list))
            {
                list = new List<DataSubscriber>();
                subscribers[id] = list;
            }
            if (!list.Contains(subscriber))
            {
                list.Add(subscriber);
            }
        }

        public void Unsubscribe(string id, DataSubscriber subscriber)
        {
            List<DataSubscriber> list;
            if (id != null && subscribers.TryGetValue(id, out list))
            {
                list.Remove(subscriber);
            }
        }

        internal void Notify(DataStore ds, string path)
        {
            List<DataSubscriber> list;
            if (!subscribers.TryGetValue(ds.id, out list))
            {
                return;
            }
            // A subscriber may subscribe or unsubscribe others while it is told.
            foreach (DataSubscriber s in list.ToArray())
            {
                if (path == null || DataPath.Related(path, s.SubscribedPath))
                {
                    s.OnDataStoreChanged(ds, path);
                }
            }
        }
    }
}
