/*
 * Serializable data shapes: a collection maps string keys to named groups, each group holds rows,
 * and each row is a string-to-object dictionary; return data pairs two nested dictionaries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MELTAZA.ELNOREN.Forms.WPF
{
  [DataContract]
  public class DSDataGroup
  {
    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public IList<DSDataGroupRow> Rows { get; set; }
  }

  [DataContract]
  public class DSReturnData
  {
    /// <summary>
    /// Two-level lookup: each outer string key yields an inner string-to-object dictionary.
    /// </summary>
    [DataMember]
    public Dictionary<string, Dictionary<string, object>> MainReturnData { get; set; }

    [DataMember]
    public Dictionary<string, Dictionary<string, object>> OrderableItemsReturnData { get; set; }
  }

  public class DSDataGroupRow
  {
    [DataMember]
    public Dictionary<string, object> Data { get; set; }
  }

  [DataContract]
  public class DSDataGroupCollection
  {
    [DataMember]
    public Dictionary<string, DSDataGroup> DataGroups { get; set; }
  }
}
