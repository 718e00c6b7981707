using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FC.DS
{
    /// <summary>
    /// A named tree of data that screens read by path. Every SetValue tells the subscribers whose
    /// path it touches; NotifyChanged tells all of them after the data was changed in place.
    /// </summary>
    public abstract class DataStore
    {
        public string id;

        /// <summary>The version the server gave this store's contents; 0 asks for them again.</summary>
        public int version;

        internal DataStoreManager manager;

        protected DataStore(string id)
        {
            this.id = id;
        }

        public abstract object GetValue(string path);

        protected abstract void Store(string path, object value);

        public T GetValue<T>(string path)
        {
            return Convert<T>(GetValue(path));
        }

        public void SetValue(string path, object value)
        {
            Store(path ?? string.Empty, value);
            Changed(path ?? string.Empty);
        }

        /// <summary>Tells every subscriber of the store; changed is what was changed, or null.</summary>
        public void NotifyChanged(object changed)
        {
            Changed(null);
        }

        private void Changed(string path)
        {
            if (manager != null)
            {
                manager.Notify(this, path);
            }
        }

        /// <summary>
        /// Converts a stored value to the type asked: JSON values through their JSON form, numbers
        /// and strings into each other ("gold" is kept as a string and read as an int).
        /// </summary>
        public static T Convert<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            JToken token = value as JToken;
            try
            {
                if (token == null)
                {
                    if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                    {
                        return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    token = JToken.FromObject(value);
                }
                if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                {
                    return default(T);
                }
                if (token.Type == JTokenType.String && typeof(T) != typeof(string) && ((string)token).Length == 0)
                {
                    return default(T);
                }
                return token.ToObject<T>();
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
