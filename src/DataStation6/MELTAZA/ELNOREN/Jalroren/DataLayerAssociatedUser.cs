/*
 * Keeps the InformationItemUsers link table in step with an item's associated-user list. It uses
 * SQL Server Compact commands when the adapter's DbType equals "sqlce" and SqlClient commands
 * otherwise. DeletedUsers and AddedUsers filter a list by each user's IsDeleted and IsAdded flags,
 * giving the lists that DeleteUsers and AddUsers take. AddUsers checks each pair with
 * ItemUserMappingExists before inserting it. LoadInformationItemAssociatedUsers reads stored rows
 * back into the item, skipping users that the item already marks as deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Jalroren
{
    internal static class DataLayerAssociatedUser
    {
		/// <summary>
		/// Static, so one value is shared by every caller. Only the SqlClient insert in AddUsers
		/// writes it, and it stays Guid.Empty until set.
		/// </summary>
		public static System.Guid SessionID { get; set; }

		/// <summary>
		/// Runs one DELETE per user on a single reused command. An empty list issues no command,
		/// and a pair with no stored row affects nothing without any error.
		/// </summary>
		public static void DeleteUsers(IInformationItem infoItem, List<IAssociatedUser> deletedUsers, IOBDataAdapter da)
		{
			if (deletedUsers.Count > 0)
			{
				if (StringUtilities.StrEq(da.DbType, @"sqlce"))
				{
					SqlCeCommand comm;
					comm = new SqlCeCommand
						   {
							   CommandType = CommandType.Text,
							   CommandText = @"DELETE FROM InformationItemUsers WHERE InformationItemGUID=@InformationItemGUID AND AssociatedUserGUID=@AssociatedUserGUID"
						   };
					foreach(var assocUser in deletedUsers)
					{
					    // The parameters are cleared on each pass so the previous user's values
					    // are not sent again.
					    comm.Parameters.Clear();
						DataLayerTools.AddUniqueidentifierParameter(comm, @"@AssociatedUserGUID", assocUser.UserGuid);
						DataLayerTools.AddUniqueidentifierParameter(comm, @"@InformationItemGUID", infoItem.Guid);
						da.ExecuteNonQuery(comm);
					}
				}
				else
				{
					SqlCommand comm;
					comm = new SqlCommand
						   {
							   CommandType = CommandType.Text,
							   CommandText = @"DELETE FROM InformationItemUsers WHERE InformationItemGUID=@InformationItemGUID AND AssociatedUserGUID=@AssociatedUserGUID"
						   };
					foreach(var assocUser in deletedUsers)
					{
					    comm.Parameters.Clear();

						comm.Parameters.AddWithValue(@"@AssociatedUserGUID", assocUser.UserGuid);
						comm.Parameters.AddWithValue(@"@InformationItemGUID", infoItem.Guid);
						da.ExecuteNonQuery(comm);
					}
				}
			}
		}

		/// <summary>
		/// Inserts a row only for pairs not already stored, so a user listed twice, or already
		/// saved, gets one row. AcceptLocalChanges runs only when the insert reports at least one
		/// affected row. Users skipped as already present keep their pending-add state.
		/// </summary>
		public static void AddUsers(IInformationItem infoItem, List<IAssociatedUser> addedUsers, IOBDataAdapter da)
		{
			if (addedUsers.Count > 0)
			{
				if (StringUtilities.StrEq(da.DbType, @"sqlce"))
				{
					SqlCeCommand comm;
					comm = new SqlCeCommand
						   {
							   CommandType = CommandType.Text,
							   CommandText = @"INSERT INTO InformationItemUsers (InformationItemGUID, AssociatedUserGUID, InformationItemUsersPK) VALUES (@InformationItemGUID, @AssociatedUserGUID, @InformationItemUsersPK)"
						   };
					foreach (var au in addedUsers)
					{
						if (!ItemUserMappingExists(infoItem, au, da))
						{
							comm.Parameters.Clear();
							DataLayerTools.AddUniqueidentifierParameter(comm, @"@AssociatedUserGUID", au.UserGuid);
							DataLayerTools.AddUniqueidentifierParameter(comm, @"@InformationItemGUID", infoItem.Guid);
							// The Compact insert supplies its own key column, so each row gets a
							// new Guid. The SqlClient insert writes SessionID instead.
							DataLayerTools.AddUniqueidentifierParameter(comm, @"@InformationItemUsersPK", System.Guid.NewGuid());
							if (da.ExecuteNonQuery(comm) > 0)
							{
								au.AcceptLocalChanges();
							}
						}
					}
				}
				else
				{
					SqlCommand comm;
					comm = new SqlCommand
						   {
							   CommandType = CommandType.Text,
							   CommandText = @"INSERT INTO InformationItemUsers (InformationItemGUID, AssociatedUserGUID, SessionID) VALUES (@InformationItemGUID, @AssociatedUserGUID, @SessionID)"
						   };
					foreach (var au in addedUsers)
					{
						if (!ItemUserMappingExists(infoItem, au, da))
						{
							comm.Parameters.Clear();
							comm.Parameters.AddWithValue(@"@AssociatedUserGUID", au.UserGuid);
							comm.Parameters.AddWithValue(@"@InformationItemGUID", infoItem.Guid);
							comm.Parameters.AddWithValue(@"@SessionID", SessionID);
							if (da.ExecuteNonQuery(comm) > 0)
							{
								au.AcceptLocalChanges();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps the input order. Empty input gives an empty list, never null.
		/// </summary>
		public static List<IAssociatedUser> DeletedUsers(IEnumerable<IAssociatedUser> associatedUsersList)
		{
			var ret = new List<IAssociatedUser>();
			foreach (var au in associatedUsersList)
				if (au.IsDeleted)
					ret.Add(au);
			return ret;
		}

		public static List<IAssociatedUser> AddedUsers(IEnumerable<IAssociatedUser> associatedUsersList)
		{
			var ret = new List<IAssociatedUser>();
			foreach (var au in associatedUsersList)
				if (au.IsAdded)
					ret.Add(au);
			return ret;
		}

		/// <summary>
		/// Costs one query per call, so AddUsers makes two round trips for each new user. A null
		/// result table counts as not found.
		/// </summary>
		private static bool ItemUserMappingExists(IInformationItem item, IAssociatedUser user, IOBDataAdapter da)
		{
			bool found = false;
			if (StringUtilities.StrEq(da.DbType, @"sqlce"))
			{
				SqlCeCommand comm;
				comm = new SqlCeCommand
					   {
						   CommandType = CommandType.Text,
						   CommandText = @"SELECT AssociatedUserGUID, InformationItemGUID FROM InformationItemUsers WHERE (InformationItemGUID=@InformationItemGUID) AND (AssociatedUserGUID=@AssociatedUserGUID)"
					   };
				DataLayerTools.AddUniqueidentifierParameter(comm, @"@InformationItemGUID", item.Guid);
				DataLayerTools.AddUniqueidentifierParameter(comm, @"@AssociatedUserGUID", user.UserGuid);
				var dt = da.QueryDT(comm, true);
				if (dt != null && dt.Rows.Count > 0)
				{
					found = true;
				}
			}
			else
			{
				SqlCommand comm;
				comm = new SqlCommand
					   {
						   CommandType = CommandType.Text,
						   CommandText = @"SELECT AssociatedUserGUID, InformationItemGUID FROM InformationItemUsers WHERE (InformationItemGUID=@InformationItemGUID) AND (AssociatedUserGUID=@AssociatedUserGUID)"
					   };
				comm.Parameters.AddWithValue(@"@InformationItemGUID", item.Guid);
				comm.Parameters.AddWithValue(@"@AssociatedUserGUID", user.UserGuid);
				var dt = da.QueryDT(comm, true);
				if (dt != null && dt.Rows.Count > 0)
				{
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// A null item does nothing. Each stored user is added and then accepted at once, so loaded
		/// users are not treated as pending additions.
		/// </summary>
		public static void LoadInformationItemAssociatedUsers(IInformationItem item, IOBDataAdapter da)
		{
			if (item != null)
			{
				if (StringUtilities.StrEq(da.DbType, @"sqlce"))
				{
					var comm = new SqlCeCommand
					{
						CommandType = CommandType.Text,
						CommandText = @"SELECT AssociatedUserGUID FROM InformationItemUsers WHERE (InformationItemGUID=@InformationItemGUID)"
					};
					DataLayerTools.AddUniqueidentifierParameter(comm, @"@InformationItemGUID", item.Guid);
					var dt = da.QueryDT(comm, true);
					if (dt != null)
					{
						foreach (var dr in dt.Rows)
						{
							// The column value is cast straight to Guid, so a DBNull value here
							// would throw.
							Guid gd = (Guid)((DataRow)dr)[@"AssociatedUserGUID"];
							if (gd != Guid.Empty)
							{
								// A user removed locally but not yet deleted from the table is
								// left out, so reloading does not bring it back.
								if (!UserIsDeleted(item, gd))
								{
									item.AddAssociatedUser(gd).AcceptLocalChanges();
								}
							}
						}
					}
				}
				else
				{
					SqlCommand comm = new SqlCommand
					{
						CommandType = CommandType.Text,
						CommandText = @"SELECT AssociatedUserGUID FROM InformationItemUsers WHERE (InformationItemGUID=@InformationItemGUID)"
					};
					comm.Parameters.AddWithValue(@"@InformationItemGUID", item.Guid);
					var dt = da.QueryDT(comm, true);
					if (dt != null)
					{
						foreach (var dr in dt.Rows)
						{
							Guid gd = (Guid)((DataRow)dr)[@"AssociatedUserGUID"];
							if (gd != Guid.Empty)
							{
								if (!UserIsDeleted(item, gd))
								{
									item.AddAssociatedUser(gd).AcceptLocalChanges();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks only at the first entry with a matching GUID and stops there. A GUID not in the
		/// list counts as not deleted.
		/// </summary>
		private static bool UserIsDeleted(IInformationItem item, Guid userGUID)
		{
			bool ret = false;
			foreach(var au in item.AssociatedUsersList)
			{
				if (au.UserGuid == userGUID)
				{
					if (au.IsDeleted)
						ret = true;
					else
						ret = false;
					break;
				}
			}
			return ret;
		}
	}
}
