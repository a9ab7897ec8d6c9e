/*
 * A dictionary that can turn itself into bytes and back through implicit conversions. Both
 * conversions use DataContractSerializer. Keys and values must implement ISerializable.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Spaces
{
    [Serializable]
    public class ExtendedAttributes<K, V> : Dictionary<K, V> 
        where K : ISerializable 
        where V : ISerializable
    {

        public V GetExtendedAttribute(K name)
        {
            // The indexer throws KeyNotFoundException for a missing name, so callers must know the
            // key exists.
            V a = this[name];
            return a;
        }

        public static implicit operator byte[](ExtendedAttributes<K,V> ext)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(ExtendedAttributes<K, V>));
            MemoryStream ms = new MemoryStream();

            serializer.WriteObject(ms, ext);

            // The stream is rewound to the start, then copied out whole into an array sized to its
            // length.
            ms.Position = 0;
            byte[] serialized = new byte[ms.Length];
            ms.Read(serialized, 0, serialized.Length);
            ms.Close();

            return serialized;
        }

        public static implicit operator ExtendedAttributes<K,V>(byte[] serialized)
        {
            ExtendedAttributes<K,V> ext = null;
            // An empty array gives null, not an empty dictionary.
            if (serialized.Length == 0) return ext;

            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(ExtendedAttributes<K, V>));
                MemoryStream ms = new MemoryStream();
                ms.Write(serialized, 0, serialized.Length);
                ms.Position = 0;
                ext = (ExtendedAttributes<K,V>)serializer.ReadObject(ms);
                ms.Close();
            }
            catch
            {
            }
            // If deserializing throws, the empty catch swallows it and null is returned. Callers
            // cannot tell bad bytes from an empty array.
            return ext;
        }
    }

}
