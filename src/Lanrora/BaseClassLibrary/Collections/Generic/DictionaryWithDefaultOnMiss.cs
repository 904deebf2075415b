/*
 * Extends SerializableDictionary so that a missing key reads as a fixed default and assigning that
 * default removes the key. Only non-default values are ever stored.
 */
namespace Lanrora.BaseClassLibrary.Collections.Generic
{
    public class DictionaryWithDefaultOnMiss<TKey, TValue>
        : SerializableDictionary<TKey, TValue>
    {
        private readonly TValue _defaultValue;
        public DictionaryWithDefaultOnMiss()
            : this(default(TValue))
        {
        }
        public DictionaryWithDefaultOnMiss(TValue defaultValue)
        {
            _defaultValue = defaultValue;
        }
        /// <summary>
        /// new hides the base indexer rather than overriding it, so code holding this as a base
        /// type gets the throwing base indexer.
        /// </summary>
        public new TValue this[TKey index]
        {
            get
            {
                if (!ContainsKey(index))
                {
                    return _defaultValue;
                }
                return base[index];
            }
            set
            {
                // With default 0, d[k] = 0 removes k, and a later d[k] still reads 0.
                if (Equals(value, _defaultValue))
                {
                    Remove(index);
                    return;
                }
                base[index] = value;
            }
        }
    }
}
