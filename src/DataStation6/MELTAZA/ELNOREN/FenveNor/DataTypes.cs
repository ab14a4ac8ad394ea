/*
 * Entity Framework entity for a data type record. It has an integer DataTypeID key, a required
 * TableName and DataTypeName, and an optional size. CreateDataTypes fills the three required
 * values, and size stays null until it is assigned. The string setters pass false to
 * SetValidValue, so a null is rejected with an exception instead of being stored.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace MELTAZA.ELNOREN.FenveNor
{
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ds.datModel", Name="DataTypes")]
    [DataContract(IsReference=true)]
    public class DataTypes : EntityObject
    {
        /// <summary>
        /// TableName and DataTypeName go through their setters, so passing null for either throws
        /// here, before the object reaches any context.
        /// </summary>
        public static DataTypes CreateDataTypes(global::System.Int32 dataTypeID, global::System.String tableName, global::System.String dataTypeName)
        {
            DataTypes dataTypes = new DataTypes();
            dataTypes.DataTypeID = dataTypeID;
            dataTypes.TableName = tableName;
            dataTypes.DataTypeName = dataTypeName;
            return dataTypes;
        }

        /// <summary>
        /// DataTypeID is the entity key. Its setter compares first, so assigning the current value
        /// raises no notifications.
        /// </summary>
        private global::System.Int32 _DataTypeID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 DataTypeID
        {
            get
            {
                return _DataTypeID;
            }
            set
            {
                if (_DataTypeID != value)
                {
                    ReportPropertyChanging("DataTypeID");
                    _DataTypeID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("DataTypeID");
                }
            }
        }

        private global::System.String _TableName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String TableName
        {
            get
            {
                return _TableName;
            }
            set
            {
                ReportPropertyChanging("TableName");
                // Passing false declares the value non-nullable, which matches IsNullable=false
                // above. Example: TableName = null throws, while an empty string is accepted.
                _TableName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TableName");
            }
        }

        private global::System.String _DataTypeName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String DataTypeName
        {
            get
            {
                return _DataTypeName;
            }
            set
            {
                ReportPropertyChanging("DataTypeName");
                _DataTypeName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("DataTypeName");
            }
        }

        /// <summary>
        /// The model allows null for size (IsNullable=true), and the factory never sets it, so a
        /// new object has no size until one is given.
        /// </summary>
        private Nullable<global::System.Int32> _size;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> size
        {
            get
            {
                return _size;
            }
            set
            {
                ReportPropertyChanging("size");
                _size = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("size");
            }
        }
    }
}
