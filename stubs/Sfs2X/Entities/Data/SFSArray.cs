// Stand-in for the SmartFoxServer 2X C# client API: SFSArray, an ordered list of values (see SFSObject).
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Elements can be added and read here only as SFSObject, while the SmartFoxServer 2X SFSArray
    /// also has typed add and get methods for ints, strings and other values.
    /// </summary>
    public class SFSArray : ISFSArray
    {
        private readonly List<object> _items = new List<object>();

        public int Size()
        {
            return _items.Count;
        }

        public void AddSFSObject(ISFSObject value)
        {
            _items.Add(value);
        }

        public ISFSObject GetSFSObject(int index)
        {
            return SFSDataConvert.ToSFSObject(_items[index], "SFSArray element " + index);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public string ToJson()
        {
            return SFSDataConvert.ToToken(this).ToString(Formatting.None);
        }

        public override string ToString()
        {
            return ToJson();
        }

        internal IEnumerable<object> Items
        {
            get
            {
                return _items;
            }
        }

        internal void Add(object value)
        {
            _items.Add(value);
        }

        internal SFSArray Copy()
        {
            SFSArray copy = new SFSArray();
            foreach (object item in _items)
            {
                copy.Add(SFSDataConvert.Copy(item));
            }
            return copy;
        }
    }
}
