using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace FC.DS
{
    /// <summary>
    /// A store that holds an object of the game. Paths walk its fields and properties, list and
    /// array indexes, dictionary keys and any JSON inside; values read are the live objects.
    /// </summary>
    public class DataStoreClass<T> : DataStore
    {
        public T data;

        public DataStoreClass(string id, T data)
            : base(id)
        {
            this.data = data;
        }

        protected override object Root
        {
            get { return data; }
        }

        protected override void Store(string path, object value)
        {
            List<object> steps = DataPath.Split(path);
            if (steps.Count == 0)
            {
                // An empty path replaces the whole object, converted to T.
                data = DataStore.Convert<T>(value);
                return;
            }
            object node = data;
            // Walks to the parent of the last step and stops at the first null.
            for (int i = 0; i < steps.Count - 1 && node != null; i++)
            {
                node = Child(node, steps[i]);
            }
            // Missing parents are not created here; the value is logged and dropped.
            if (node == null)
            {
                FC.Debug.LogError("DataStore {0}: no place for {1}", id, path);
                return;
            }
            Put(node, steps[steps.Count - 1], value);
        }

        private static void Put(object node, object step, object value)
        {
            JToken token = node as JToken;
            if (token != null)
            {
                // Inside JSON the value is stored as a JToken; null becomes a JSON null.
                JToken v = value == null ? JValue.CreateNull() : (value as JToken ?? JToken.FromObject(value));
                if (step is int)
                {
                    ((JArray)token)[(int)step] = v;
                }
                else
                {
                    ((JObject)token)[(string)step] = v;
                }
                return;
            }
            // Writes into an existing slot; the list is not grown.
            if (step is int)
            {
                IList list = (IList)node;
                list[(int)step] = value;
                return;
            }
            string name = (string)step;
            IDictionary dict = node as IDictionary;
            if (dict != null)
            {
                dict[name] = value;
                return;
            }
            Type type = node.GetType();
            // Private fields count as well, and a field wins over a property of the same name.
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(node, ConvertTo(value, field.FieldType));
                return;
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // With no field and no writable property, the value is dropped without a log.
            if (property != null && property.CanWrite)
            {
                property.SetValue(node, ConvertTo(value, property.PropertyType), null);
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            // A value already of the member's type is stored as that same object.
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            // Convert is generic, so it is called by reflection for a type known only at run time.
            MethodInfo convert = typeof(DataStore).GetMethod("Convert").MakeGenericMethod(type);
            return convert.Invoke(null, new object[] { value });
        }
    }
}
