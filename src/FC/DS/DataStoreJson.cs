using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FC.DS
{
    /// <summary>
    /// A store that holds JSON. Values read are JTokens. A JSON text set at the root is parsed;
    /// objects set anywhere are turned into their JSON form. Setting a path that does not exist
    /// yet creates the objects and array slots on the way.
    /// </summary>
    public class DataStoreJson : DataStore
    {
        private JToken root;

        public DataStoreJson(string id)
            : base(id)
        {
        }

        protected override object Root
        {
            get { return root; }
        }

        protected override void Store(string path, object value)
        {
            List<object> steps = DataPath.Split(path);
            if (steps.Count == 0)
            {
                // Only a string set at the root is parsed. A string set deeper stays a JSON
                // string.
                string text = value as string;
                root = text != null ? Parse(text) : ToToken(value);
                return;
            }
            if (root == null)
            {
                // The first step picks the root's kind: an index makes an array, a name makes an
                // object.
                root = steps[0] is int ? (JToken)new JArray() : new JObject();
            }
            JToken node = root;
            for (int i = 0; i < steps.Count - 1; i++)
            {
                JToken next = (JToken)Child(node, steps[i]);
                // A missing or null step is replaced by a container of the kind the next step
                // needs: an array before an index, an object before a name.
                if (next == null || next.Type == JTokenType.Null)
                {
                    next = steps[i + 1] is int ? (JToken)new JArray() : new JObject();
                    Put(node, steps[i], next);
                }
                node = next;
            }
            Put(node, steps[steps.Count - 1], ToToken(value));
        }

        private static JToken Parse(string text)
        {
            try
            {
                return JToken.Parse(text);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                // Text that is not valid JSON is kept as one JSON string.
                return new JValue(text);
            }
        }

        private static JToken ToToken(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            JToken token = value as JToken;
            return token != null ? token : JToken.FromObject(value);
        }

        private static void Put(JToken node, object step, JToken value)
        {
            if (step is int)
            {
                JArray array = (JArray)node;
                int index = (int)step;
                // Pads with nulls up to the index. For example, index 3 in an empty array gives
                // three nulls, then the value, for a count of 4.
                while (array.Count <= index)
                {
                    array.Add(JValue.CreateNull());
                }
                array[index] = value;
            }
            else
            {
                ((JObject)node)[(string)step] = value;
            }
        }
    }
}
