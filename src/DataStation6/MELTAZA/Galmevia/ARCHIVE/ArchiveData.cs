/*
 * Hashtable that serializes itself as flat name/value pairs. GetObjectData writes each entry under
 * its key's ToString(), and the deserialization constructor adds every entry back, so keys come
 * back as strings. Two keys with the same string form collide, because SerializationInfo.AddValue
 * rejects a repeated name.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace MELTAZA.Galmevia.ARCHIVE
{
    /// <summary>
    /// Summary description for ArchiveData.
    /// </summary>
    /// 
    [Serializable]
    class ArchiveData : Hashtable, ISerializable
    {   
        public ArchiveData() : base() {}
        public ArchiveData(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                this.Add(entry.Name, entry.Value);
            }
        }

        public override void GetObjectData(SerializationInfo oInfo, StreamingContext oContext)
		{
            foreach (DictionaryEntry de in this)
            {
                oInfo.AddValue(de.Key.ToString(), de.Value);
            }            
        }        
    }
}
