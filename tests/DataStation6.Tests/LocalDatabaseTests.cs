using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using MELTAZA.ELNOREN.Jalroren;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>The local database (SQL Server Compact, through the SQLite stand-in) as the data layer uses it.</summary>
    public class LocalDatabaseTests
    {
        static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void CreatedDatabaseOpensOnlyWithItsPassword()
        {
            string dir = NewFolder();
            Assert.True(new SqlCeCreate().NewDatabase(Path.Combine(dir, "ds.sdf"), "secret", true));
            Assert.False(new SqlCeCreate().NewDatabase(Path.Combine(dir, "ds.sdf"), "secret", true));

            var da = new OBDA();
            da.InitObDataAdapter("sqlce", dir, "ds.sdf", string.Empty, "secret");
            Assert.True(da.Open());
            Assert.True(da.FindTable("InformationItem"));
            DataTable types = da.QueryDT("select * from DataTypes", true);
            Assert.Equal("dt_guid", types.Select("DataTypeName = 'System.Guid'")[0]["TableName"]);
            da.Close();

            var wrong = new OBDA();
            wrong.InitObDataAdapter("sqlce", dir, "ds.sdf", string.Empty, "other");
            Assert.False(wrong.Open());
            Assert.NotEqual(string.Empty, wrong.LastError);
        }

        [Fact]
        public void SqlServerCommandsRunOnTheCompactFile()
        {
            string dir = NewFolder();
            new SqlCeCreate().NewDatabase(Path.Combine(dir, "ds.sdf"), "pw", true);
            var da = new OBDA();
            da.InitObDataAdapter("sqlce", dir, "ds.sdf", string.Empty, "pw");
            Assert.True(da.Open());

            Guid type = Guid.NewGuid(), item = Guid.NewGuid();
            var insertType = new SqlCommand("INSERT INTO InformationItemType (InformationItemTypeGUID, InformationItemTypeName) VALUES (@GUID, @Name)");
            insertType.Parameters.AddWithValue("@GUID", type);
            insertType.Parameters.AddWithValue("@Name", "Patient");
            Assert.Equal(1, da.ExecuteNonQuery(insertType));
            var insertItem = new SqlCommand("INSERT INTO InformationItem (InformationItemGUID, InformationItemID, InformationItemTypeGUID) VALUES (@GUID, @ID, @Type)");
            insertItem.Parameters.AddWithValue("@GUID", item);
            insertItem.Parameters.AddWithValue("@ID", "P-1");
            insertItem.Parameters.AddWithValue("@Type", type);
            Assert.Equal(1, da.ExecuteNonQuery(insertItem));

            var select = new SqlCommand("SELECT TOP(1) i.*, t.InformationItemTypeName FROM [InformationItem] i INNER JOIN InformationItemType t ON i.InformationItemTypeGUID = t.InformationItemTypeGUID WHERE i.InformationItemGUID = @GUID");
            select.Parameters.AddWithValue("@GUID", item.ToString().ToLowerInvariant());
            DataTable row = da.QueryDT(select, true);
            Assert.Equal(item, row.Rows[0]["InformationItemGUID"]);
            Assert.Equal("Patient", row.Rows[0]["InformationItemTypeName"]);
            var stamp = (byte[])row.Rows[0]["InformationItemTimeStamp"];
            Assert.Equal(8, stamp.Length);

            // a rowversion grows with every write, as SQL Server Compact's does
            var update = new SqlCommand("UPDATE InformationItem SET InformationItemID = @ID WHERE InformationItemGUID = @GUID");
            update.Parameters.AddWithValue("@ID", "P-2");
            update.Parameters.AddWithValue("@GUID", item);
            Assert.Equal(1, da.ExecuteNonQuery(update));
            var newStamp = (byte[])da.QueryDT(select, true).Rows[0]["InformationItemTimeStamp"];
            Assert.True(BitConverter.ToString(newStamp).CompareTo(BitConverter.ToString(stamp)) > 0);
            Assert.Equal(1, da.ExecuteScalar<int>(new System.Data.SqlServerCe.SqlCeCommand("SELECT COUNT(*) FROM InformationItem WHERE InformationItemID = 'p-2'")));
            da.Close();
        }
    }
}
