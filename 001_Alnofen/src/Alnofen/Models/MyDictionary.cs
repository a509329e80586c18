/*
 * A Dictionary that also carries the IFirestoreObject marker, so it can be used wherever that
 * interface is expected. Each constructor only forwards to the matching Dictionary constructor.
 * [Preserve] keeps the constructors from being removed by the linker.
 */
using Plugin.Firebase.Common;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    public class MyDictionary<K, V> : Dictionary<K, V>, IDictionary<K, V>, IFirestoreObject
    {
        [Preserve]
        public MyDictionary() : base()
        {
        }

        [Preserve]
        public MyDictionary(int Capacity) : base(Capacity)
        {
        }

        [Preserve]
        public MyDictionary(IEqualityComparer<K> equalityComparer) : base(equalityComparer)
        {
        }

        [Preserve]
        public MyDictionary(IDictionary<K, V> dictionary) : base(dictionary)
        {
        }

        [Preserve]
        public MyDictionary(int Capacity, IEqualityComparer<K> equalityComparer) : base(Capacity, equalityComparer)
        {
        }

        [Preserve]
        public MyDictionary(IDictionary<K, V> dictionary, IEqualityComparer<K> equalityComparer) : base(dictionary, equalityComparer)
        {
        }
    }
}
