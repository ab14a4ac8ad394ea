/*
 * Holds an item type's Guid and name, plus display-name and filter patterns, each paired with an
 * array of property names. Each Set method stores a pattern together with its parameter array,
 * split from a comma-separated list. Only renaming through the Name setter marks the type changed;
 * setting the Guid, timestamp or patterns does not.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class InformationItemType : PropertiesCollection, IInformationItemType
    {
        Guid guid;
        string name;

        /// <summary>
        /// Writes the fields directly, so a new type does not start out marked as changed.
        /// </summary>
        public InformationItemType(Guid typeGuid, string typeName)
        {
            guid = typeGuid;
            name = typeName;
        }

        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // Flags the rename in the inherited change state, so the type is seen as changed;
                // setting the Guid does not do this.
                this.IsChanged = true;
            }
        }

        public byte[] TimeStamp { get; set; }

        public override string ToString()
        {
            return Name;
        }

        #region IPropertiesCollection Members

        public string SimpleDisplayNamePattern { get; set; }

        public string[] SimpleDisplayNameParams { get; set; }

        public string SimpleDisplayNamePatternWhenAssociatedWithUser { get; set; }

        public string[] SimpleDisplayNameParamsWhenAssociatedWithUser { get; set; }

        public string SimpleFilterPattern { get; set; }

        public string[] SimpleFilterParams { get; set; }

        public string SimpleFilterPatternWhenAssociatedWithUser { get; set; }

        public string[] SimpleFilterParamsWhenAssociatedWithUser { get; set; }

        public void SetSimpleDisplayNamePattern(string simpleDisplayNamePattern, string propertyNames)
        {
            this.SimpleDisplayNamePattern = simpleDisplayNamePattern;
            // Empty entries are dropped and spaces are kept, so "First,,Last" gives ["First",
            // "Last"] and "First, Last" gives ["First", " Last"]. The pattern is assigned first,
            // so a null propertyNames throws only after the pattern has already changed.
            this.SimpleDisplayNameParams = propertyNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void SetSimpleDisplayNamePatternWhenAssociatedWithCurrentUser(string simpleDisplayNamePattern, string propertyNames)
        {
            this.SimpleDisplayNamePatternWhenAssociatedWithUser = simpleDisplayNamePattern;
            this.SimpleDisplayNameParamsWhenAssociatedWithUser = propertyNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void SetSimpleFilterPattern(string simpleFilterPattern, string propertyNames)
        {
            this.SimpleFilterPattern = simpleFilterPattern;
            this.SimpleFilterParams = propertyNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void SetSimpleFilterPatternWhenAssociatedWithUser(string simpleFilterPattern, string propertyNames)
        {
            this.SimpleFilterPatternWhenAssociatedWithUser = simpleFilterPattern;
            this.SimpleFilterParamsWhenAssociatedWithUser = propertyNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion
    }
}
