/*
 * Writes a tree of information items into a DataSet of ten linked tables, with their properties,
 * parent chain, allowed siblings and signable sets, then saves it as schema-bearing XML or passes
 * it to DS6DataExportSecurity for an encrypted file; Deserialize reverses this. Serialize lists
 * each root guid in InformationItemList, walks the root's subitems recursively, then climbs its
 * parents, and every step writes to the one DataSet held in ds. On reading, each listed root is
 * rebuilt with its subitems and parents, then every item row is checked for signable-set
 * membership, and last each cached set is handed to its owner item when that owner was built. The
 * dictionaries cachedItems and cachedSets carry rebuilt objects between these read steps; they are
 * instance fields, so they persist across calls on one instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using RalleRex;
using MELTAZA.ELNOREN.Extensions;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Information is serialized to a Dataset.
    /// </summary>
    public class DS6DataExportDS : DS6ExportBase
    {
        private readonly string[] ExcludedProperties = new[]
        {
            "SignableSets",
            "SignableSetBelongedTo",
            "Path",
            "AssociatedUserGuids",
            "IsHomeCompany",
            "AssociatedUsersList",
            "ForceWritable",
            "Properties",
            "Engagements",
            "IsEngagedLocally",
            "SubItems"
        };

        /// <summary>
        /// Property names dropped from every exported properties collection, checked at the end of
        /// PropertyIsIncludedForItem whatever the item type.
        /// </summary>
        private readonly string[] ExcludedCompanyProperties = new[]
        {
            "IsHomeCompany"
        };

        /// <summary>
        /// The only collection properties written for an item whose type is Patient; the match goes
        /// through StrEqualityComparer.
        /// </summary>
        private readonly string[] IncludedPatientProperties = new[]
        {
            "LastName",
            "FirstName",
            "TitleMr",
            "TitleMs",
            "TitleMrs",
            "TitleOther"
        };

        /// <summary>
        /// Item type names skipped by ItemTypeIsExcluded when IncludeOrderData is false; LINQ
        /// Contains on a string array is an exact, case-sensitive match.
        /// </summary>
        private readonly string[] ExcludedOrderItemTypes = new[]
        {
            "Order",
            "OrderEmail",
            "OrderLine"
        };

        /// <summary>
        /// For an item whose parent is a Patient, only these item types keep their collection
        /// properties; other children of a Patient get none.
        /// </summary>
        private readonly string[] IncludedPatientSubItemTypes = new[]
        {
            "Device"
        };

        /// <summary>
        /// Signable sets rebuilt during Deserialize, keyed by set guid, so each set guid maps to
        /// one object however many member rows point at it; SetOwnerItem later walks this cache.
        /// </summary>
        private readonly Dictionary<Guid, ISignableSet> cachedSets = new Dictionary<Guid, ISignableSet>();

        /// <summary>
        /// Items built during Deserialize, keyed by item guid. NewItem writes through the indexer,
        /// so when the same guid is built more than once the newest object replaces the earlier
        /// one, and later lookups for set membership and owners see that last instance.
        /// </summary>
        private readonly Dictionary<Guid, IInformationItem> cachedItems = new Dictionary<Guid, IInformationItem>();

        /// <summary>
        /// Create an instance of the DS6DataExport class.
        /// </summary>
        public DS6DataExportDS()
        {
            // The flag drives both ItemTypeIsExcluded and the DataSetName the list Serialize
            // overload picks for an encrypted file.
            IncludeOrderData = true; // true means export orders, notes   false means export patient information only.

            // The empty ten-table schema is built once; every Serialize call appends rows to it,
            // so one instance used for two exports writes the rows of both into the second file.
            ds = BuildDataSet();
            // Starts empty, so no parent/child type pair is excluded until AddParentChildExclusion
            // or the setter supplies one.
            ParentChildTypeExclusionMatrix = new Dictionary<string, HashSet<string>>();
        }

        /// <summary>
        /// Read by ItemTypeIsExcluded and by the list Serialize overload when naming an encrypted
        /// DataSet.
        /// </summary>
        public bool IncludeOrderData { get; set; }


        /// <summary>
        /// False by default; while false, CanExportChildItemOfParentItem returns false for every
        /// pair, so SerializeParentItem writes no siblings of the exported item.
        /// </summary>
        public bool ExportValidChildrenOfParentItems { get; set; }

        /// <summary>
        /// Dictionary containing KeyValuePairs of parentItemTypeName (the key) and 
        /// HashSet of childItemTypeName. (child HashSet contains names of Item Types that 
        /// should not be included as children of the parent item.)
        /// </summary>
        public Dictionary<string, HashSet<string>> ParentChildTypeExclusionMatrix { get; set; }

        private DataView informationItemTypeListView;
        private Dictionary<string, Guid> availableItemTypes;
        /// <summary>
        /// Third fallback in GetInformationItemType, after the type provider and the file's own
        /// type list: a fixed map from type name to type guid, built on first read and kept.
        /// Lookups are exact, case-sensitive dictionary key matches.
        /// </summary>
        public Dictionary<string, Guid> AvailableItemTypes
        {
            get
            {
                if (availableItemTypes == null)
                {
                    availableItemTypes = new Dictionary<string, Guid>
                    {
                        {"Patient", Guid.Parse("D932A918-3618-4F47-BB8B-3B7C828EA17E")},
                        {"Device", Guid.Parse("9F9BEBEA-097C-45F0-9E59-C199D95A52E6")},
                        {"Job", Guid.Parse("FF434E1F-31C3-402C-9E28-9E47A9F61680")},
                        {"Company", Guid.Parse("84F8FBD7-BB87-44ED-BF3F-31E938684864")},
                        {"Address ", Guid.Parse("90BDC49E-6F8D-46A1-A875-FFEAA52FBF01")},
                        {"Assessment", Guid.Parse("EFB0D1AB-DD66-4229-BC29-FAD6A67F7B91")},
                        {"GeneralHealthAssessment", Guid.Parse("05317EDA-0EB1-4C99-97A7-35DE383F4D85")},
                        {"AmputationSideAssessment", Guid.Parse("D0498349-651B-435A-A7BC-6A93FDF15E6F")},
                        {"AffectedSideAssessment", Guid.Parse("369C4C32-BB87-49CC-AAAC-B2F0C21B8180")},
                        {"LocalDataCopies", Guid.Parse("1DB33D97-6071-4C7F-B769-141A350D62F4")},
                        {"ContralateralSideAssessment", Guid.Parse("068B66CC-98C2-4DDB-A4EC-13D1ABEC4FD4")},
                        {"GeneralInfo", Guid.Parse("88DE4BA7-15DE-44E7-93A8-248CB445CA06")}
                    };
                }
                return availableItemTypes;
            }
        }

        /// <summary>
        /// Removes the characters \ / : * ? " &lt; &gt; | from the file-name part only, then
        /// rejoins it with the unchanged directory; a file part a*b?.xml becomes ab.xml. A null or
        /// empty input, or a path with no file-name part, is returned unchanged.
        /// </summary>
        private static string AdjustPath(string fileName)
        {
            string newFilePath = fileName;
            if (!string.IsNullOrEmpty(fileName))
            {
                string directory = Path.GetDirectoryName(fileName);
                string file = Path.GetFileName(fileName);
                if (!string.IsNullOrEmpty(file))
                {
                    string stripped = System.Text.RegularExpressions.Regex.Replace(file, @"[\\/:*?""<>|]", String.Empty);
                    newFilePath = Path.Combine(directory, stripped);
                }
            }
            return newFilePath;
        }

        /// <summary>
        /// Serialize a single item (and its subitems)
        /// </summary>
        /// <param name="item"></param>
        public void Serialize(IInformationItem item, string fileName, bool encrypt)
        {
            // Nothing is written when item is null. The root's guid goes into InformationItemList
            // first, which is the list Deserialize iterates to choose the items it returns;
            // SerializeItem then writes the root and its subtree, and SerializeParentItem climbs
            // its ancestors.
            if (item != null)
            {
                // Only the file-name part is cleaned; see AdjustPath.
                fileName = AdjustPath(fileName);

                AddItemToList(item);

                SerializeItem(item);
                SerializeParentItem(item);

                if (encrypt)
                {
                    // An encrypted single-item export always carries the DS6XFile name, whatever
                    // IncludeOrderData says; an unencrypted one keeps the DS6DataExport name given
                    // by NewDataSet.
                    ds.DataSetName = "DS6XFile";
                    DS6DataExportSecurity.EncryptDataSet(fileName, ds);
                }
                else
                {
                    // WriteSchema embeds the table, column and relation definitions, so ReadXml in
                    // Deserialize can recreate typed Guid columns and the named relations it looks
                    // up.
                    ds.WriteXml(fileName, XmlWriteMode.WriteSchema);
                }
            }
        }

        /// <summary>
        /// Serialize a collection of items (and their subitems)
        /// </summary>
        /// <param name="itemList"></param>
        public void Serialize(IList<IInformationItem> itemList, string fileName, bool encrypt)
        {
            // A null or empty list writes no file. The file name is used as given here, without
            // AdjustPath. Each item gets its own InformationItemList row, so every item in the
            // list is recorded as a root for Deserialize.
            if (itemList != null && itemList.Count > 0)
            {
                foreach (var item in itemList)
                {
                    AddItemToList(item);
                    SerializeItem(item);
                    SerializeParentItem(item);
                }

                if (encrypt)
                {
                    // The name depends on IncludeOrderData: DS6XFile when true, OBD6File when
                    // false.
                    if (IncludeOrderData)
                    {
                        ds.DataSetName = "DS6XFile";
                    }
                    else
                    {
                        ds.DataSetName = "OBD6File";
                    }
                    DS6DataExportSecurity.EncryptDataSet(fileName, ds);
                }
                else
                {
                    ds.WriteXml(fileName, XmlWriteMode.WriteSchema);
                }
            }
        }


        /// <summary>
        /// Serialize the subitems of the specified parent item. First, exclude the explicit child subitem (no need for the child item
        /// to serialize itself). Second, exclude those subitems that are not allowed children for the specified parent item type. 
        /// </summary>
        /// <param name="parent"></param>
        private void SerializeValidSubitemsForParent(IInformationItem parent, IInformationItem childItemToExcludeExplicitly)
        {
            // For each other subitem of parent that passes CanExportChildItemOfParentItem, a
            // SubItems link is written and the subitem's full subtree is serialized. The loop
            // enumerates parent itself rather than its SubItems dictionary.
            if (parent.SubItems != null)
            {
                foreach (IInformationItem subItem in parent)
                {
                    if (subItem != childItemToExcludeExplicitly // Don't serialize the child item itself (since we've already serialized it)...
                        &&
                        CanExportChildItemOfParentItem(parent, subItem)) // Check to see if the child item can qualify as a subitem of the parent item...
                    {
                        // The link is added before SerializeItem runs, so a link row is written
                        // even when SerializeItem then skips the subitem as an excluded type.
                        AddSubItems(parent, subItem);
                        SerializeItem(subItem);
                    }
                }
            }
        }

        /// <summary>
        /// It might not be appropriate to export parent items that have child item types that cannot have those types of 
        /// child items and still exist. For example, all Orders require at least 1 child item loaded (aka Lines). If I have
        /// an order with a note but whose child orderline type is not included in the export file, then vendorscripts raise
        /// error when attempting to import the file and the record(s) will not get imported. For that case, we identify an
        /// exclusion between the parent type Order and the child type OrderLine. 
        /// When this exclusion exists, an order item will not be exported if it has a child item of type OrderLine, nor will
        /// any child item of that type be exported with the parent order item containing it.
        /// 
        /// Basically use the dictionary to identify whether a child item type should be considered as a valid child of the parent item exported... 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="subItem"></param>
        /// <returns></returns>
        private bool CanExportChildItemOfParentItem(IInformationItem parent, IInformationItem subItem)
        {
            // Returns false without looking at the matrix when ExportValidChildrenOfParentItems is
            // off or either item is null; otherwise true unless the parent's type name maps to a
            // set holding the child's type name. With {"Order": {"OrderLine"}}, an OrderLine under
            // an Order gives false, a Note under an Order gives true, and any child of a Job gives
            // true.
            bool canSerialize = false;

            if (ExportValidChildrenOfParentItems && parent != null && subItem != null)
            {
                canSerialize = true; // by default, we can export subitems...
                HashSet<string> invalidChildItemTypeHash = null;
                // TryGetValue leaves the set null when the parent type has no entry, which the
                // next check treats as no exclusions. Sets created by AddParentChildExclusion use
                // the default string comparer, so names match case-sensitively.
                ParentChildTypeExclusionMatrix.TryGetValue(parent.ItemType.Name, out invalidChildItemTypeHash);
                if (invalidChildItemTypeHash != null && invalidChildItemTypeHash.Contains(subItem.ItemType.Name))
                {
                    canSerialize = false; // we're trying to validate that we can export a child for a parent... the child item type name is part of the exclusion HashSet for the parent type name...
                }
            }

            return canSerialize;
        }

        /// <summary>
        /// Creates the child-name set for a parent type on first use and adds to it; adding the
        /// same pair twice leaves one entry because a HashSet ignores duplicates.
        /// AddParentChildExclusion("Order", "OrderLine") yields {"Order": {"OrderLine"}}.
        /// </summary>
        public void AddParentChildExclusion(string parentTypeName, string childTypeName)
        {
            HashSet<string> invalidChildItemTypeHash = null;

            ParentChildTypeExclusionMatrix.TryGetValue(parentTypeName, out invalidChildItemTypeHash);

            if (invalidChildItemTypeHash == null)
            {
                invalidChildItemTypeHash = new HashSet<string>();
                ParentChildTypeExclusionMatrix[parentTypeName] = invalidChildItemTypeHash;
            }
            invalidChildItemTypeHash.Add(childTypeName);
        }

        /// <summary>
        /// True only for a non-empty name whose extension equals .bd6 under StrEq; a null or empty
        /// name gives false.
        /// </summary>
        private bool HasBd6Extensions(string fileName)
        {
            bool hasBd6Extensions = false;
            if (!string.IsNullOrEmpty(fileName) && StrEq(Path.GetExtension(fileName), ".bd6"))
            {
                hasBd6Extensions = true;
            }

            return hasBd6Extensions;
        }

        /// <summary>
        /// Rebuilds objects from a file written by Serialize. Only items whose guids appear in
        /// InformationItemList are returned; other item rows are still built later by
        /// SetSignableSets and stay reachable through subitem, parent or set links. fileCode is
        /// used only for decryption.
        /// </summary>
        public List<IInformationItem> Deserialize(string fileName, bool encrypted, string fileCode)
        {
            OBLogger.WriteOBLog("BD6ImportLogging", "DS6DataExportLib.Deserialize:" + fileName + " -- encrypted:" + encrypted);
            var itemList = new List<IInformationItem>();
            // The DataSet built by the constructor is discarded; from here on ds holds what the
            // file defines, and every later lookup reads from it.
            ds = null;
            if (encrypted)
            {
                ds = DS6DataExportSecurity.DecryptDataSet(fileName, fileCode);
            }
            else
            {
                // A fresh DataSet with no tables: with XmlReadMode.Auto and the inline schema that
                // Serialize writes, the tables, typed columns and relations come from the file
                // rather than from BuildDataSet.
                ds = NewDataSet();
                ds.ReadXml(fileName, XmlReadMode.Auto);
                OBLogger.WriteOBLog("BD6ImportLogging", "DataSet: " + ds + " tables: " + ds.Tables.Count);
            }

            // A null ds or a file lacking either table yields an empty list; the set loop below
            // still runs over whatever cachedSets already holds.
            if (ds != null && ds.Tables.Contains("InformationItemList") && ds.Tables.Contains("InformationItem"))
            {
                OBLogger.WriteOBLog("BD6ImportLogging", "DataSet contains InformationItemList and InformationItem tables");
                DataTable dtInformationItemList = ds.Tables["InformationItemList"];

                // Sorting by guid lets Find locate each listed root by key instead of scanning the
                // table.
                DataView dtInformationItemView = new DataView(ds.Tables["InformationItem"]);
                dtInformationItemView.Sort = "InformationItemGuid";

                foreach (var row in dtInformationItemList.Rows)
                {
                    // The direct cast relies on the schema read above typing the column as Guid.
                    Guid informationItemGuid = (Guid)((DataRow)row)["InformationItemGuid"];
                    OBLogger.WriteOBLog("BD6ImportLogging", "Importing Guid: " + informationItemGuid);


                    // Find returns -1 when no InformationItem row carries the guid; that root is
                    // then skipped without a log entry.
                    int index = dtInformationItemView.Find(informationItemGuid);
                    if (index >= 0)
                    {
                        OBLogger.WriteOBLog("BD6ImportLogging", "Matching Guid found: " + informationItemGuid);

                        DataRow dataRow = dtInformationItemView[index].Row;
                        // Builds the root, then its subitem tree, then its parent chain; each step
                        // creates new item objects and registers them in cachedItems.
                        IInformationItem item = FillInformationItem(dtInformationItemView.Table, dataRow);
                        SetItemSubItems(dtInformationItemView.Table, dataRow, item);
                        SetItemParentItems(dtInformationItemView.Table, dataRow, item);

                        itemList.Add(item);
                    }
                }

                // Once all items have been constructed, fill in the signable sets...
                OBLogger.WriteOBLog("BD6ImportLogging", "Trying to import signable sets");
                // Runs after all roots are built, so cachedItems already holds them and only
                // membership is attached for those, while rows not yet built are created here.
                SetSignableSets(dtInformationItemView);

                OBLogger.WriteOBLog("BD6ImportLogging", "SAignable sets imported");
            }

            // Associate all the signable sets with their owner items...
            foreach (var signableSet in cachedSets.Values)
            {
                // Owners are linked only after every set has been built and filled with its
                // members, so each owner receives complete sets; ChangeAllSetVersionsToMostRecent
                // is then called on the owner once per set.
                SetOwnerItem(signableSet);
            }

            OBLogger.WriteOBLog("BD6ImportLogging", "itemList: " + itemList);

            return itemList;
        }

        /// <summary>
        /// Visits every InformationItem row in guid order. An item not yet built is created with
        /// its subitems and parents before its set membership is attached; an already built one
        /// only gets its membership.
        /// </summary>
        private void SetSignableSets(DataView dtInformationItemView)
        {
            foreach (DataRowView rowView in dtInformationItemView)
            {
                Guid informationItemGuid;
                IInformationItem item = null;
                informationItemGuid = (Guid)rowView["InformationItemGuid"];
                // TryGetValue leaves item null for a guid not built yet, which selects the build
                // branch below.
                cachedItems.TryGetValue(informationItemGuid, out item);
                DataRow dataRow = rowView.Row;
                if (item == null)
                {
                    // Need to create the item and attach its parents, subitems, and signable sets...
                    IInformationItem newItem = FillInformationItem(dtInformationItemView.Table, dataRow);
                    SetItemSubItems(dtInformationItemView.Table, dataRow, newItem);
                    SetItemParentItems(dtInformationItemView.Table, dataRow, newItem);
                    SetItemSetBelongedTo(dtInformationItemView.Table, dataRow, newItem);
                }
                else
                {
                    // Need to simply attach the signable set (if any) to which the item belongs...
                    SetItemSetBelongedTo(dtInformationItemView.Table, dataRow, item);
                }
            }
        }

        /// <summary>
        /// Add the signable set to the owner items signable set list. 
        /// </summary>
        /// <param name="signableSet"></param>
        private void SetOwnerItem(ISignableSet signableSet)
        {
            // The filter compares the Guid column with the guid's string form; only the first
            // matching row's owner is used.
            DataRow[] ssList = ds.Tables["SignableSet"].Select("SignableSetGUID = '" + signableSet.Guid + "'");
            if (ssList.Count() > 0)
            {
                Guid ownerGuid = (Guid)ssList[0]["SignableSetOwner"];

                IInformationItem owner = null;
                // An owner guid with no cached item leaves the set unattached.
                if (cachedItems.TryGetValue(ownerGuid, out owner))
                {
                    if (owner != null)
                    {
                        owner.SignableSets.Add(signableSet);
                        owner.ChangeAllSetVersionsToMostRecent(false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a components-list file for the first ComponentSelectionList found under item;
        /// nothing is written when none is found. Each subitem of that list whose IsRemoved is not
        /// true (a missing value counts as false) becomes one entry, with Quantity defaulting to 0
        /// and AdditionalInformation to an empty string.
        /// </summary>
        public void SerializeComponentList(IInformationItem item, string fileName)
        {
            IInformationItem componentList = FindComponentList(item);
            if (componentList != null)
            {
                DS6ComponentsList dsComponents = new DS6ComponentsList();

                foreach (var kvp in componentList.SubItems)
                {
                    IInformationItem component = kvp.Value;
                    if (component.GetValueAsBool("IsRemoved", false) == false)
                    {
                        Int32 quantity = component.GetValueAsInt("Quantity", 0);
                        String articleName = component.GetValueAsString("ArticleName");
                        String articleNumber = component.GetValueAsString("ArticleNumber");
                        String displayName = component.GetValueAsString("MostRecentDisplayName");
                        String serialBatch = component.GetValueAsString("SerialBatch");
                        DS6Components dsComponent = new DS6Components(quantity, articleName, articleNumber, displayName,
                            serialBatch);
                        dsComponent.AdditionalInformation = component.GetValueAsString("AdditionalInformation", String.Empty);

                        dsComponents.Add(dsComponent);
                    }
                }
                DS6ComponentsList.SaveList(dsComponents, fileName);
            }
        }

        /// <summary>
        /// Returns the first item FindMatchingItems gives for the type name ComponentSelectionList,
        /// or null when the returned list is empty.
        /// </summary>
        private IInformationItem FindComponentList(IInformationItem item)
        {
            IInformationItem componentList = null;
            IList<IInformationItem> items = item.FindMatchingItems(null, "ComponentSelectionList", true, false);
            if (items.Count > 0)
            {
                componentList = items[0];
            }

            return componentList;
        }

        /// <summary>
        /// Creates a new item object on every call, even for a guid already built. The
        /// ItemProperties rows give its type, guid, ID and plain properties; the
        /// ItemPropertiesCollection rows fill its properties collection. A null row yields null.
        /// </summary>
        private IInformationItem FillInformationItem(DataTable dtInformationItem, System.Data.DataRow row)
        {
            IInformationItem item = null;
            if (row != null)
            {
                // The relation names must exist in ds; after Deserialize they come from the file's
                // schema. The returned rows are the property rows whose InformationItemGuid equals
                // this row's guid.
                DataRow[] propertiesCollection = GetChildRows(dtInformationItem, row, "InformationItem_ItemPropertiesCollection");
                DataRow[] properties = GetChildRows(dtInformationItem, row, "InformationItem_ItemProperties");

                item = NewItem(properties);

                SetItemProperties(properties, item);

                SetItemPropertiesCollection(propertiesCollection, item);
            }
            return item;
        }

        /// <summary>
        /// For each ParentItems row of the item, builds the parent from its own row, rebuilds the
        /// parent's subitem tree from the file, adds item to it, and recurses upward, so the
        /// ancestor chain written by SerializeParentItem is recreated above item.
        /// </summary>
        private void SetItemParentItems(DataTable dtInformationItem, System.Data.DataRow row, IInformationItem item)
        {
            DataRow[] parentItemRows = GetChildRows(dtInformationItem, row, "InformationItem_ParentItems");
            if (parentItemRows != null)
            {
                foreach (var parentItemRow in parentItemRows)
                {
                    var informationItemParentGuid = parentItemRow["InformationItemParentGuid"].CastTo<Guid>();
                    DataRow parentRow = GetInformationItemRow(informationItemParentGuid);
                    IInformationItem parentItem = FillInformationItem(dtInformationItem, parentRow);
                    // Reads the InformationItem table from ds directly; when called from
                    // Deserialize this is the same table that was passed in.
                    SetItemSubItems(ds.Tables["InformationItem"], parentRow, parentItem);
                    if (parentItem != null)
                    {
                        // The exported child has a ParentItems row rather than a SubItems row
                        // under its parent, because SerializeValidSubitemsForParent skips it, so
                        // it is attached here explicitly after the siblings.
                        parentItem.AddItem(item);
                        SetItemParentItems(dtInformationItem, parentRow, parentItem);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the SignableSetItems_InformationItem relation from the item row to its
        /// membership row; an item in no set has no such row and is left alone.
        /// </summary>
        private void SetItemSetBelongedTo(DataTable dtInformationItem, System.Data.DataRow row, IInformationItem item)
        {
            DataRow ssRow = GetParentRow(dtInformationItem, row, "SignableSetItems_InformationItem");
            if (ssRow != null)
            {
                var ssGuid = ssRow["SignableSetGUID"].CastTo<Guid>();
                ISignableSet signableSet = RetrieveSignableSet(ssGuid);
                if (signableSet != null)
                {
                    signableSet.AddItem(item);
                }
            }
        }


        /// <summary>
        /// Check to see if a signable set with the specified guid already exists... 
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private ISignableSet RetrieveSignableSet(Guid guid)
        {
            // Returns null for Guid.Empty or when the SignableSet table has no row for the guid,
            // caching nothing in that case. Otherwise the set is built once, given its ID and
            // version, and signed with the first signature row, if any, using the stored user
            // details for that row's SID; later calls return the cached object.
            ISignableSet itemSignableSet = null;
            if (guid != Guid.Empty)
            {
                if (!cachedSets.TryGetValue(guid, out itemSignableSet))
                {
                    DataRow[] ssRows = ds.Tables["SignableSet"].Select("SignableSetGUID = '" + guid + "'");
                    if (ssRows != null && ssRows.Count() > 0)
                    {
                        DataRow ssRow = ssRows[0];
                        itemSignableSet = new SignableSet(guid);
                        itemSignableSet.ID = ssRow["SignableSetID"] as string;
                        // The direct int cast needs a non-null version value in the row.
                        itemSignableSet.Version = (int)ssRow["SignableSetVersion"];
                        DataRow[] rowSignatures = GetChildRows(ds.Tables["SignableSet"], ssRow, "SignableSet_SignableSetSignature");
                        if (rowSignatures.Count() > 0)
                        {
                            string userSid = rowSignatures[0]["UserSID"] as string;
                            DateTime signatureDateTime = (DateTime)rowSignatures[0]["SignatureTime"];
                            var user = InformationManager.GetInstance().GetStoredUserDetails(userSid);

                            itemSignableSet.Sign(user, signatureDateTime);
                        }
                        cachedSets.Add(guid, itemSignableSet);
                    }
                }
            }
            return itemSignableSet;
        }

        /// <summary>
        /// Recursive: for each SubItems row of item, builds the child from its InformationItem row,
        /// adds it, then descends into the child's own SubItems rows. A link to a guid with no item
        /// row yields a null child, which is skipped.
        /// </summary>
        private void SetItemSubItems(DataTable dtInformationItem, System.Data.DataRow row, IInformationItem item)
        {
            DataRow[] subItemRows = GetChildRows(dtInformationItem, row, "InformationItem_SubItems");
            if (subItemRows != null)
            {
                foreach (var subitemRow in subItemRows)
                {
                    var informationItemChildGuid = subitemRow["InformationItemChildGuid"].CastTo<Guid>();
                    DataRow childRow = GetInformationItemRow(informationItemChildGuid);
                    IInformationItem childItem = FillInformationItem(dtInformationItem, childRow);
                    if (childItem != null)
                    {
                        item.AddItem(childItem);
                        SetItemSubItems(dtInformationItem, childRow, childItem);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh guid-sorted view of the current InformationItem table on each call and
        /// returns the row for guid, or null when none matches.
        /// </summary>
        private DataRow GetInformationItemRow(Guid guid)
        {
            DataRow nextInformationItemRow = null;
            DataView dvInformationItem = new DataView(ds.Tables["InformationItem"]);
            dvInformationItem.Sort = "InformationItemGuid";

            int index = dvInformationItem.Find(guid);
            if (index >= 0)
            {
                nextInformationItemRow = dvInformationItem[index].Row;
            }
            return nextInformationItemRow;
        }

        /// <summary>
        /// Relations are looked up by name on the table; the names are those defined in
        /// AddRelations and carried through the XML schema.
        /// </summary>
        private DataRow[] GetChildRows(DataTable dt, DataRow row, string relationName)
        {
            DataRelation dataRelation = dt.ChildRelations[relationName];
            return row.GetChildRows(dataRelation);
        }

        private DataRow GetParentRow(DataTable dt, DataRow row, string relationName)
        {
            DataRelation dataRelation = dt.ParentRelations[relationName];
            return row.GetParentRow(dataRelation);
        }


        /// <summary>
        /// Adds collection properties from their text form. Rows with a null or empty value, a
        /// value ConvertPropertyValue turns into null, or a name already present are skipped, so of
        /// two rows named Color only the first is kept. Virtual, so a subclass can change how
        /// collection properties are restored.
        /// </summary>
        protected virtual void SetItemPropertiesCollection(DataRow[] propertiesCollection, IInformationItem item)
        {
            foreach (var propertyRow in propertiesCollection)
            {
                var propValue = propertyRow["PropertyValue"] as string;
                if (!string.IsNullOrEmpty(propValue))
                {
                    var propName = propertyRow["PropertyName"] as string;
                    var typedValue = ConvertPropertyValue(propertyRow["PropertyType"] as string, propValue);
                    if (typedValue != null && !item.Properties.ContainsKey(propName))
                    {
                        IItemProperty itemProperty = new ItemProperty();
                        itemProperty.Value = typedValue;
                        itemProperty.Name = propName;
                        item.Properties.Add(propName, itemProperty);
                    }
                }
            }
        }


        /// <summary>
        /// Sets plain properties through SetPropertyValue, skipping the four names that NewItem and
        /// the item constructor already handle; rows whose value converts to null are ignored.
        /// </summary>
        private void SetItemProperties(DataRow[] properties, IInformationItem item)
        {
            string[] excludedProperties = new string[] {"ItemType", "Guid", "ID", "TimeStamp"};
            foreach (var propertyRow in properties)
            {
                var propName = propertyRow["PropertyName"] as string;
                if (!PropertyIsExcluded(excludedProperties, propName))
                {
                    var propType = propertyRow["PropertyType"] as string;
                    var propValue = propertyRow["PropertyValue"] as string;
                    object typedValue = ConvertPropertyValue(propType, propValue);
                    if (typedValue != null)
                    {
                        item.SetPropertyValue(propName, typedValue);
                    }
                }
            }
        }

        /// <summary>
        /// Reads ItemType, Guid and ID from the item's ItemProperties rows through GetProperty,
        /// resolves the type, and registers the new item in cachedItems under its guid.
        /// </summary>
        protected IInformationItem NewItem(DataRow[] properties)
        {
            string itemType = GetProperty<string>(properties, "ItemType");
            IInformationItemType informationItemType = GetInformationItemType(itemType);

            var informationItemGuid = GetProperty<Guid>(properties, "Guid");
            var informationItemId = GetProperty<string>(properties, "ID");
            IInformationItem item = new InformationItem(informationItemGuid, informationItemId, informationItemType);

            // Cache items in case we need to retrieve them later while deserializing 
            // item set memberships...
            cachedItems[item.Guid] = item;
            return item;
        }

        /// <summary>
        /// Resolves a type name in up to four steps: the InformationManager type provider; the
        /// file's InformationItemTypeList rows, when the name is found there with a non-empty guid;
        /// the AvailableItemTypes map; and last a new random guid. An unknown name Foo found
        /// nowhere gets a different type guid on each call, so two Foo items from one file do not
        /// share a type guid.
        /// </summary>
        protected IInformationItemType GetInformationItemType(string itemTypeName)
        {
            IInformationItemType itemType = InformationManager.GetInstance().InformationTypeProvider
                .GetInformationItemType(itemTypeName);
            if (itemType == null)
            {
                if (InformationItemTypeListView != null)
                {
                    int index = InformationItemTypeListView.Find(itemTypeName);
                    if (index >= 0)
                    {
                        var typeGuid = InformationItemTypeListView[index]["InformationItemTypeGuid"].CastTo<Guid>();
                        if (typeGuid != Guid.Empty)
                        {
                            itemType = new InformationItemType(typeGuid, itemTypeName);
                        }
                    }
                }

                if (itemType == null)
                {
                    if (AvailableItemTypes.ContainsKey(itemTypeName))
                    {
                        itemType = new InformationItemType(AvailableItemTypes[itemTypeName], itemTypeName);
                    }
                    else
                    {
                        itemType = new InformationItemType(Guid.NewGuid(), itemTypeName);
                    }
                }
            }
            return itemType;
        }

        /// <summary>
        /// Built lazily from the InformationItemTypeList table of whatever ds holds at first
        /// access, sorted by name for Find, and kept afterwards; it stays null while that table is
        /// absent.
        /// </summary>
        public DataView InformationItemTypeListView
        {
            get
            {
                if (informationItemTypeListView == null)
                {
                    if (ds.Tables.Contains("InformationItemTypeList"))
                    {
                        informationItemTypeListView = new DataView(ds.Tables["InformationItemTypeList"]);
                        informationItemTypeListView.Sort = "InformationItemTypeName";
                    }
                }
                return informationItemTypeListView;
            }
        }

        /// <summary>
        /// Appends a root guid with no uniqueness check, so passing the same item twice lists it
        /// twice and Deserialize returns two objects for it.
        /// </summary>
        private void AddItemToList(IInformationItem item)
        {
            DataTable dtInformationItemList = ds.Tables["InformationItemList"];
            DataRow dataRow = dtInformationItemList.NewRow();

            dataRow["InformationItemGuid"] = item.Guid;
            dtInformationItemList.Rows.Add(dataRow);
        }

        /// <summary>
        /// Writes item and, recursively, its whole subtree. AddItemGuid returns true both when the
        /// guid is new and when it is already present, so the gate fails only for excluded types or
        /// a failed row insert; an item reached twice has its type and property rows written again.
        /// </summary>
        private void SerializeItem(IInformationItem item)
        {
            if (!ItemTypeIsExcluded(item) && AddItemGuid(item))
            {
                // Properties are populated before they are read; AddItemPropertiesCollection also
                // calls this.
                item.EnsurePropertiesArePopulated();
                AddItemTypeGuid(item);
                AddItemProperties(item);
                AddItemPropertiesCollection(item);

                if (item.SubItems != null)
                {
                    foreach (var kvp in item.SubItems)
                    {
                        IInformationItem subItem = kvp.Value;
                        // The link is written before the child's own rows, so the SubItems table
                        // mirrors the in-memory tree; children in a signable set get no link (see
                        // AddSubItems).
                        AddSubItems(item, subItem);
                        SerializeItem(subItem);
                    }

                    // Signable sets are written only for items whose SubItems is not null, since
                    // this loop sits inside that check.
                    foreach (var signableSet in item.SignableSets)
                    {
                        AddSignableSet(item, signableSet);
                    }
                }
            }
        }

        /// <summary>
        /// Excludes Order, OrderEmail and OrderLine when IncludeOrderData is false, and Note when
        /// it is true; a null item or any other type is not excluded. Virtual, so a subclass can
        /// change the rule.
        /// </summary>
        protected virtual bool ItemTypeIsExcluded(IInformationItem item)
        {
            bool typeIsExcluded = false;
            if (item != null)
            {
                if (!IncludeOrderData)
                {
                    // Exclude order records...
                    if (ExcludedOrderItemTypes.Contains(item.ItemType.Name))
                    {
                        typeIsExcluded = true;
                    }
                }
                else if (IncludeOrderData && item.ItemType.Name == "Note")
                {
                    // Exclude all notes...
                    typeIsExcluded = true;
                }
            }
            return typeIsExcluded;
        }

        /// <summary>
        /// Writes the definition row, then a signature row if the set is signed, then one
        /// membership row per member with that member serialized.
        /// </summary>
        private void AddSignableSet(IInformationItem item, ISignableSet signableSet)
        {
            AddSignableSetDefinition(item, signableSet);
            AddSignature(signableSet);
            AddSignableSetSubItems(signableSet);
        }

        /// <summary>
        /// Climbs from item through Parent, writing each ancestor's identity, type and property
        /// rows, a ParentItems link from the child below, and its allowed other children. The climb
        /// stops at a null parent or at a parent whose type is Companies under StrEq, so company
        /// containers are not written.
        /// </summary>
        private void SerializeParentItem(IInformationItem item)
        {
            if (item.Parent != null)
            {
                IInformationItem parentItem = item.Parent;

                if (!StrEq(item.Parent.ItemType.Name, "Companies") && AddItemGuid(parentItem))
                {
                    AddItemTypeGuid(parentItem);
                    AddItemProperties(parentItem);
                    AddItemPropertiesCollection(parentItem);

                    AddParentItems(item, parentItem);

                    // Serialize all of the sub items.
                    SerializeValidSubitemsForParent(parentItem, item);

                    // Recursively serialize the parent items.
                    SerializeParentItem(parentItem);
                }
            }
        }

        /// <summary>
        /// One SignableSetItems row per member, followed by the member's full serialization; this
        /// is how members left out of SubItems links still reach the file.
        /// </summary>
        private void AddSignableSetSubItems(ISignableSet signableSet)
        {
            DataTable dtSignableSetItems = ds.Tables["SignableSetItems"];

            foreach (IInformationItem item in signableSet)
            {
                DataRow dataRow = dtSignableSetItems.NewRow();

                dataRow["SignableSetGuid"] = signableSet.Guid;
                dataRow["InformationItemGuid"] = item.Guid;

                dtSignableSetItems.Rows.Add(dataRow);

                SerializeItem(item);
            }
        }

        /// <summary>
        /// Unsigned sets get no row; a signed set gets one row recording the signature time and the
        /// signer's SID, user name, display name and guid.
        /// </summary>
        private void AddSignature(ISignableSet signableSet)
        {
            if (signableSet.IsSigned)
            {
                DataTable dtSignableSetSignature = ds.Tables["SignableSetSignature"];
                DataRow dataRow = dtSignableSetSignature.NewRow();

                // The table defines SignableSetGUID; the DataColumnCollection indexer falls back
                // to a case-insensitive match, so SignableSetGuid reaches that column.
                dataRow["SignableSetGuid"] = signableSet.Guid;
                dataRow["SignatureTime"] = signableSet.Signature.Timestamp;
                dataRow["UserSID"] = signableSet.Signature.User.SID;
                dataRow["SystemUserName"] = signableSet.Signature.User.UserName;
                dataRow["UserDisplayName"] = signableSet.Signature.User.UserDisplayName;
                dataRow["UserGuid"] = signableSet.Signature.User.Guid;

                dtSignableSetSignature.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Records the owning item's guid, which SetOwnerItem reads back to reattach the set to its
        /// owner.
        /// </summary>
        private void AddSignableSetDefinition(IInformationItem item, ISignableSet signableSet)
        {
            DataTable dtSignableSet = ds.Tables["SignableSet"];
            DataRow dataRow = dtSignableSet.NewRow();

            dataRow["SignableSetGuid"] = signableSet.Guid;
            dataRow["SignableSetOwner"] = item.Guid;
            dataRow["SignableSetID"] = signableSet.ID;
            dataRow["SignableSetVersion"] = signableSet.Version;
            dtSignableSet.Rows.Add(dataRow);
        }

        /// <summary>
        /// Written only while climbing parents; on read SetItemParentItems uses these rows to
        /// rebuild the ancestor chain.
        /// </summary>
        private void AddParentItems(IInformationItem item, IInformationItem parentItem)
        {
            DataTable dtParentItems = ds.Tables["ParentItems"];
            DataRow dataRow = dtParentItems.NewRow();

            dataRow["InformationItemGuid"] = item.Guid;
            dataRow["InformationItemParentGuid"] = parentItem.Guid;

            dtParentItems.Rows.Add(dataRow);
        }

        /// <summary>
        /// Links parent and child in SubItems unless the child belongs to a signable set; such a
        /// child is linked through SignableSetItems instead and reattached by SetItemSetBelongedTo
        /// on read.
        /// </summary>
        private void AddSubItems(IInformationItem item, IInformationItem subItem)
        {
            DataTable dtSubItems = ds.Tables["SubItems"];
            // NewRow creates a detached row, so returning before Rows.Add leaves the table
            // unchanged.
            DataRow dataRow = dtSubItems.NewRow();
            if (subItem.SignableSetBelongedTo != null)
            {
                System.Console.WriteLine("Belongs to signable set: " + subItem.Guid);
                return;
            }
            dataRow["InformationItemGuid"] = item.Guid;
            dataRow["InformationItemChildGuid"] = subItem.Guid;

            dtSubItems.Rows.Add(dataRow);
        }

        /// <summary>
        /// One row per property that has a value and passes PropertyIsIncludedForItem, storing its
        /// text and its type name; that type name is what ConvertPropertyValue receives when the
        /// file is read.
        /// </summary>
        private void AddItemPropertiesCollection(IInformationItem item)
        {
            DataTable dtItemProperties = ds.Tables["ItemPropertiesCollection"];
            item.EnsurePropertiesArePopulated();
            foreach (var itemPropertyPair in item.Properties)
            {
                var itemProperty = itemPropertyPair.Value;
                if (itemProperty.HasValue && PropertyIsIncludedForItem(item, itemProperty.Name))
                {
                    DataRow dataRow = dtItemProperties.NewRow();

                    dataRow["InformationItemGuid"] = item.Guid;
                    dataRow["PropertyName"] = itemProperty.Name;
                    dataRow["PropertyValue"] = PropertyValueText(itemProperty.Value);
                    dataRow["PropertyType"] = ValueType(itemProperty);

                    dtItemProperties.Rows.Add(dataRow);
                }
            }
        }

        /// <summary>
        /// Patient items keep only the six names in IncludedPatientProperties; items whose parent
        /// is a Patient keep all properties only when their type is Device and none otherwise; any
        /// other item keeps all. IsHomeCompany is then dropped in every case. A Job under a Patient
        /// writes no collection properties, while a Device under a Patient writes all but
        /// IsHomeCompany.
        /// </summary>
        protected virtual bool PropertyIsIncludedForItem(IInformationItem item, string propertyName)
        {
            bool propertyIsIncludedForItem = true;
            // These type-name comparisons ignore case, so PATIENT counts as Patient.
            if (string.Compare(item.ItemType.Name, "Patient", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propertyIsIncludedForItem = false;

                // Make sure we include information needed for signable sets...
                var comparer = new StrEqualityComparer();
                if (IncludedPatientProperties.Contains(propertyName, comparer))
                {
                    propertyIsIncludedForItem = true;
                }
            }
            else if (item.Parent != null &&
                     string.Compare(item.Parent.ItemType.Name, "Patient", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propertyIsIncludedForItem = false;
                var comparer = new StrEqualityComparer();
                if (IncludedPatientSubItemTypes.Contains(item.ItemType.Name, comparer))
                {
                    propertyIsIncludedForItem = true;
                }
            }
            return propertyIsIncludedForItem && !ExcludedCompanyProperties.Contains(propertyName);
        }



        /// <summary>
        /// The text a property value is written as.
        /// </summary>
        protected virtual string PropertyValueText(object value)
        {
            return ObjToString(value);
        }

        /// <summary>
        /// Prefers the declared ValueType and falls back to the runtime type of Value; ToString
        /// gives the full name, such as System.Int32.
        /// </summary>
        private static string ValueType(IItemProperty property)
        {
            Type valueType = property.ValueType;
            if (valueType == null)
            {
                // Reached only when ValueType is null; the caller writes only properties whose
                // HasValue is true.
                valueType = property.Value.GetType();
            }
            return valueType.ToString();
        }


        /// <summary>
        /// Writes the three identity rows NewItem reads back: ID and ItemType when not null, and
        /// Guid always. Each row's type is the full runtime type name of its value.
        /// </summary>
        private void AddItemProperties(IInformationItem item)
        {
            DataTable dtItemProperties = ds.Tables["ItemProperties"];
            DataRow dataRow;

            if (item.ID != null)
            {
                dataRow = dtItemProperties.NewRow();
                dataRow["InformationItemGuid"] = item.Guid;
                dataRow["PropertyName"] = "ID";
                dataRow["PropertyValue"] = item.ID;
                dataRow["PropertyType"] = item.ID.GetType().ToString();
                dtItemProperties.Rows.Add(dataRow);
            }

            if (item.ItemType.Name != null)
            {
                dataRow = dtItemProperties.NewRow();
                dataRow["InformationItemGuid"] = item.Guid;
                dataRow["PropertyName"] = "ItemType";
                dataRow["PropertyValue"] = item.ItemType.Name;
                dataRow["PropertyType"] = item.ItemType.Name.GetType().ToString();
                dtItemProperties.Rows.Add(dataRow);
            }

            dataRow = dtItemProperties.NewRow();
            dataRow["InformationItemGuid"] = item.Guid;
            dataRow["PropertyName"] = "Guid";
            dataRow["PropertyValue"] = item.Guid;
            dataRow["PropertyType"] = item.Guid.GetType().ToString();
            dtItemProperties.Rows.Add(dataRow);
        }


        /// <summary>
        /// True when any entry equals propertyName under StrEq; a null array excludes nothing.
        /// </summary>
        private bool PropertyIsExcluded(string[] excluded, string propertyName)
        {
            bool propertyIsExcluded = false;
            if (excluded != null)
            {
                foreach (var exclusion in excluded)
                {
                    if (StrEq(exclusion, propertyName))
                    {
                        propertyIsExcluded = true;
                    }
                }
            }
            return propertyIsExcluded;
        }

        /// <summary>
        /// Unlike AddItemGuid, we must add an itemTypeGuid for each and every item even if the itemtypes are identical.
        /// </summary>
        /// <param name="item"></param>
        private bool AddItemTypeGuid(IInformationItem item)
        {
            // One type row is appended per call, so the table can hold the same name and guid many
            // times; it has no unique constraint because AddRelations creates its relations
            // without constraints. An exception from the insert is written to the console and
            // reported as false.
            bool added = false;

            DataTable dtItemTypeList = ds.Tables["InformationItemTypeList"];
            DataRow dataRow = dtItemTypeList.NewRow();

            dataRow["InformationItemTypeGuid"] = item.ItemType.Guid;
            dataRow["InformationItemTypeName"] = item.ItemType.Name;

            if (item.ItemType.Name == "Patient")
            {
                Console.WriteLine("");
            }

            try
            {
                dtItemTypeList.Rows.Add(dataRow);
                added = true;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return added;
        }


        /// <summary>
        /// Serialize each unique item guid not necessarily loaded in memory for other parents/subitems, so it serializes the information about the sub-item...
        /// </summary>
        /// <param name="item"></param>
        private bool AddItemGuid(IInformationItem item)
        {
            // Returns true when the guid was added or was already present, and false only when the
            // insert throws, in which case the message goes to the console.
            bool added = false;

            DataTable dtInformationItem = ds.Tables["InformationItem"];
            if (!GuidExists(dtInformationItem, item.Guid))
            {
                DataRow dataRow = dtInformationItem.NewRow();
                dataRow["InformationItemGuid"] = item.Guid;
                try
                {
                    dtInformationItem.Rows.Add(dataRow);
                    added = true;
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            }
            else
            {
                added = true;
            }

            return added;
        }


        /// <summary>
        /// Answers from the cached guid-sorted view of the InformationItem table; Find gives a
        /// non-negative index when any row has the guid.
        /// </summary>
        private bool GuidExists(DataTable dt, Guid guid)
        {
            bool guidExists = false;
            if (InformationItemTableView != null && InformationItemTableView.Find(guid) >= 0)
            {
                guidExists = true;
            }

            return guidExists;
        }

        private DataView informationItemTableView;

        /// <summary>
        /// Created on first use and kept; a DataView tracks rows added to its table later, so rows
        /// added by AddItemGuid after creation are still found by GuidExists.
        /// </summary>
        private DataView InformationItemTableView
        {
            get
            {
                if (informationItemTableView == null)
                {
                    DataTable dtInformationItem = ds.Tables["InformationItem"];
                    informationItemTableView = new DataView(dtInformationItem);
                    informationItemTableView.Sort = "InformationItemGuid";
                }
                return informationItemTableView;
            }
        }

        /// <summary>
        /// Table order does not matter for the relations, which AddRelations adds only after all
        /// ten tables exist.
        /// </summary>
        private static DataSet BuildDataSet()
        {
            DataSet ds = NewDataSet();

            ds.Tables.Add(InformationItemTypeListTable());
            ds.Tables.Add(InformationItemListTable());
            ds.Tables.Add(InformationItemTable());
            ds.Tables.Add(ItemPropertiesCollection());
            ds.Tables.Add(ItemPropertiesTable());
            ds.Tables.Add(SubItemsTable());
            ds.Tables.Add(ParentItemsTable());
            ds.Tables.Add(SignableSetTable());
            ds.Tables.Add(SignatureTable());
            ds.Tables.Add(SignableSetItems());

            AddRelations(ds);

            return ds;
        }

        /// <summary>
        /// Eight named relations, each created with createConstraints false, so no unique or
        /// foreign-key constraint is added: duplicate guids, links to missing rows and any row
        /// order are accepted. Deserialize navigates by these names after reading them back from
        /// the schema.
        /// </summary>
        private static void AddRelations(DataSet ds)
        {
            // Each InformationItem row is the parent side, through InformationItemGuid, of its
            // SubItems, ParentItems and both property tables' rows.
            DataColumn masterColumn = ds.Tables["InformationItem"].Columns["InformationItemGuid"];
            DataColumn detailColumn = ds.Tables["SubItems"].Columns["InformationItemGuid"];
            DataRelation dataRelation = new DataRelation(
                "InformationItem_SubItems",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);

            masterColumn = ds.Tables["InformationItem"].Columns["InformationItemGuid"];
            detailColumn = ds.Tables["ParentItems"].Columns["InformationItemGuid"];
            dataRelation = new DataRelation(
                "InformationItem_ParentItems",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);

            masterColumn = ds.Tables["InformationItem"].Columns["InformationItemGuid"];
            detailColumn = ds.Tables["ItemPropertiesCollection"].Columns["InformationItemGuid"];
            dataRelation = new DataRelation(
                "InformationItem_ItemPropertiesCollection",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);

            masterColumn = ds.Tables["InformationItem"].Columns["InformationItemGuid"];
            detailColumn = ds.Tables["ItemProperties"].Columns["InformationItemGuid"];
            dataRelation = new DataRelation(
                "InformationItem_ItemProperties",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);

            masterColumn = ds.Tables["InformationItem"].Columns["InformationItemGuid"];
            // The owner column ties a set to the item that holds it.
            detailColumn = ds.Tables["SignableSet"].Columns["SignableSetOwner"];
            dataRelation = new DataRelation(
                "InformationItem_SignableSet",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);

            masterColumn = ds.Tables["SignableSet"].Columns["SignableSetGUID"];
            detailColumn = ds.Tables["SignableSetItems"].Columns["SignableSetGUID"];
            dataRelation = new DataRelation(
                "SignableSet_SignableSetItems",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);

            masterColumn = ds.Tables["SignableSet"].Columns["SignableSetGUID"];
            detailColumn = ds.Tables["SignableSetSignature"].Columns["SignableSetGUID"];
            dataRelation = new DataRelation(
                "SignableSet_SignableSetSignature",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);

            // The direction is reversed here: SignableSetItems is the parent side, so an
            // InformationItem row finds its membership row with GetParentRow in
            // SetItemSetBelongedTo. InformationItemGUID matches the InformationItemGuid columns
            // through the indexer's case-insensitive fallback.
            masterColumn = ds.Tables["SignableSetItems"].Columns["InformationItemGUID"];
            detailColumn = ds.Tables["InformationItem"].Columns["InformationItemGUID"];
            dataRelation = new DataRelation(
                "SignableSetItems_InformationItem",
                masterColumn,
                detailColumn,
                false);
            ds.Relations.Add(dataRelation);
        }

        /// <summary>
        /// The DataSet every method reads or writes; the constructor fills it with the empty
        /// schema, and Deserialize replaces it with the file's contents.
        /// </summary>
        protected DataSet ds = null;

        /// <summary>
        /// Invariant culture, so string comparison in sorts, Find and Select filters does not
        /// depend on the machine's culture.
        /// </summary>
        private static DataSet NewDataSet()
        {
            return new DataSet("DS6DataExport") { Locale = System.Globalization.CultureInfo.InvariantCulture };
        }

        /// <summary>
        /// Holds the guids of the items passed to Serialize; Deserialize returns only these.
        /// </summary>
        private static DataTable InformationItemListTable()
        {
            DataTable dt = new DataTable("InformationItemList") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("InformationItemGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// One row per serialized item or parent pairing its type guid and name; Deserialize uses
        /// it for types the provider does not know.
        /// </summary>
        private static DataTable InformationItemTypeListTable()
        {
            DataTable dt = new DataTable("InformationItemTypeList") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("InformationItemTypeGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            column = new DataColumn("InformationItemTypeName", typeof(System.String));
            column.DefaultValue = String.Empty;
            dt.Columns.Add(column);

            return dt;
        }



        /// <summary>
        /// Holds only the item guid; all other item data hangs off it through the relations.
        /// </summary>
        private static DataTable InformationItemTable()
        {
            DataTable dt = new DataTable("InformationItem") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("InformationItemGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// Collection properties as text together with their type names, read back by
        /// SetItemPropertiesCollection.
        /// </summary>
        private static DataTable ItemPropertiesCollection()
        {
            DataTable dt = new DataTable("ItemPropertiesCollection") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("InformationItemGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            column = new DataColumn("PropertyName", typeof(System.String));
            column.DefaultValue = String.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("PropertyValue", typeof(System.String));
            column.DefaultValue = String.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("PropertyType", typeof(System.String));
            column.DefaultValue = String.Empty;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// Receives the identity rows for ID, ItemType and Guid written by AddItemProperties, from
        /// which NewItem builds each item.
        /// </summary>
        private static DataTable ItemPropertiesTable()
        {
            DataTable dt = new DataTable("ItemProperties") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("InformationItemGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            column = new DataColumn("PropertyName", typeof(System.String));
            column.DefaultValue = String.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("PropertyValue", typeof(System.String));
            column.DefaultValue = String.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("PropertyType", typeof(System.String));
            column.DefaultValue = String.Empty;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// One parent guid and child guid per link, read by SetItemSubItems.
        /// </summary>
        private static DataTable SubItemsTable()
        {
            DataTable dt = new DataTable("SubItems") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("InformationItemGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("InformationItemChildGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// One child guid and parent guid per link, read by SetItemParentItems.
        /// </summary>
        private static DataTable ParentItemsTable()
        {
            DataTable dt = new DataTable("ParentItems") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("InformationItemGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("InformationItemParentGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// One row per written set with its guid, owner guid, ID and version.
        /// </summary>
        private static DataTable SignableSetTable()
        {
            DataTable dt = new DataTable("SignableSet") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("SignableSetGUID", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("SignableSetOwner", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("SignableSetID", typeof(System.String));
            column.DefaultValue = null;
            dt.Columns.Add(column);
            column = new DataColumn("SignableSetVersion", typeof(System.Int32));
            column.DefaultValue = null;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// One row per signed set written; RetrieveSignableSet uses only the first row found for a
        /// set.
        /// </summary>
        private static DataTable SignatureTable()
        {
            DataTable dt = new DataTable("SignableSetSignature") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("SignableSetGUID", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("SignatureTime", typeof(System.DateTime));
            column.DefaultValue = null;
            dt.Columns.Add(column);
            column = new DataColumn("UserSID", typeof(System.String));
            column.DefaultValue = null;
            dt.Columns.Add(column);
            column = new DataColumn("SystemUserName", typeof(System.String));
            column.DefaultValue = null;
            dt.Columns.Add(column);
            column = new DataColumn("UserDisplayName", typeof(System.String));
            column.DefaultValue = null;
            dt.Columns.Add(column);
            column = new DataColumn("UserGuid", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);

            return dt;
        }

        /// <summary>
        /// Membership pairs; the item-guid column is the parent side of
        /// SignableSetItems_InformationItem.
        /// </summary>
        private static DataTable SignableSetItems()
        {
            DataTable dt = new DataTable("SignableSetItems") { Locale = System.Globalization.CultureInfo.InvariantCulture };
            DataColumn column;

            column = new DataColumn("SignableSetGUID", typeof(System.Guid));
            column.DefaultValue = Guid.Empty;
            dt.Columns.Add(column);
            column = new DataColumn("InformationItemGUID", typeof(System.Guid));
            column.DefaultValue = null;
            dt.Columns.Add(column);

            return dt;
        }
    }
}
