using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace PerfectTube.Common
{
    public class ObservableDictionary : IDictionary<string, object>, INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _dictionary = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnChanged(string key)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Item[" + key + "]"));
            }
        }

        public void Add(string key, object value)
        {
            _dictionary.Add(key, value);
            OnChanged(key);
        }

        public void Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(string key)
        {
            if (_dictionary.Remove(key))
            {
                OnChanged(key);
                return true;
            }
            return false;
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            object currentValue;
            if (_dictionary.TryGetValue(item.Key, out currentValue) && Equals(item.Value, currentValue))
            {
                return Remove(item.Key);
            }
            return false;
        }

        public object this[string key]
        {
            get { return _dictionary[key]; }
            set
            {
                _dictionary[key] = value;
                OnChanged(key);
            }
        }

        public void Clear()
        {
            var keys = new List<string>(_dictionary.Keys);
            _dictionary.Clear();
            foreach (var key in keys)
            {
                OnChanged(key);
            }
        }

        public ICollection<string> Keys
        {
            get { return _dictionary.Keys; }
        }

        public ICollection<object> Values
        {
            get { return _dictionary.Values; }
        }

        public bool ContainsKey(string key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)_dictionary).Contains(item);
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, object>>)_dictionary).CopyTo(array, arrayIndex);
        }
    }
}
