/*
 * Defines the DataTypes entity, which has an int key plus an optional table name, type name and
 * size. Each setter reports its change so that the owning context can track it.
 */
namespace MELTAZA.ELNOREN.EfClient
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;

    [EdmEntityTypeAttribute(NamespaceName="ClientModel", Name="DataTypes")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class DataTypes : EntityObject
    {
        /// <summary>
        /// Only the key is required, because the other three properties are nullable. For example,
        /// CreateDataTypes(5) gives an entity with DataTypeID 5 and TableName, DataTypeName and
        /// size all null, ready for AddToDataTypes.
        /// </summary>
        public static DataTypes CreateDataTypes(int dataTypeID)
        {
            DataTypes dataTypes = new DataTypes();
            dataTypes.DataTypeID = dataTypeID;
            return dataTypes;
        }
        private int _DataTypeID;

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int DataTypeID
        {
            get
            {
                return this._DataTypeID;
            }
            set
            {
                // Skips both change reports when the value is unchanged. Reporting a change to the
                // key of a tracked entity throws, so this guard makes assigning the same
                // DataTypeID again harmless.
                if ((this._DataTypeID != value))
                {
                    this.ReportPropertyChanging("DataTypeID");
                    this._DataTypeID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("DataTypeID");
                }
            }
        }
        private string _TableName;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string TableName
        {
            get
            {
                return this._TableName;
            }
            set
            {
                this.ReportPropertyChanging("TableName");
                // Passing true lets null through, so clearing TableName is accepted.
                this._TableName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TableName");
            }
        }
        private string _DataTypeName;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DataTypeName
        {
            get
            {
                return this._DataTypeName;
            }
            set
            {
                this.ReportPropertyChanging("DataTypeName");
                this._DataTypeName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DataTypeName");
            }
        }
        private Nullable<int> _size;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> size
        {
            get
            {
                return this._size;
            }
            set
            {
                this.ReportPropertyChanging("size");
                // size is optional, and null is stored as is.
                this._size = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("size");
            }
        }
    }
}
