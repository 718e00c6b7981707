using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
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

        /// <summary>The whole contents of the store.</summary>
        protected abstract object Root { get; }

        /// <summary>The value at the path, or null when the path leads nowhere.</summary>
        public object GetValue(string path)
        {
            object node = Root;
            foreach (object step in DataPath.Split(path))
            {
                node = Child(node, step);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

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
        /// One step into a value: an index of a list, array or JSON array; a key of a dictionary
        /// or JSON object; a field or property of an object.
        /// </summary>
        protected static object Child(object node, object step)
        {
            if (node == null)
            {
                return null;
            }
            JToken token = node as JToken;
            if (token != null)
            {
                if (step is int)
                {
                    JArray array = token as JArray;
                    return array != null && (int)step < array.Count ? array[(int)step] : null;
                }
                JObject obj = token as JObject;
                return obj != null ? obj[(string)step] : null;
            }
            if (step is int)
            {
                IList list = node as IList;
                int index = (int)step;
                return list != null && index >= 0 && index < list.Count ? list[index] : null;
            }
            string name = (string)step;
            IDictionary dict = node as IDictionary;
            if (dict != null)
            {
                return dict.Contains(name) ? dict[name] : null;
            }
            Type type = node.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null)
            {
                return field.GetValue(node);
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
            {
                return property.GetValue(node, null);
            }
            return null;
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
