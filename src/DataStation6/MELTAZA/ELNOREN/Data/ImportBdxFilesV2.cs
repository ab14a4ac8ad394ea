/*
 * Turns a flat data-station export into a tree of information items and a filled DataBlobProxy.
 * The export arrives as a DataSet whose first table holds rows of ObjectName, FieldName, Value and
 * Extra. Import fixes the order of steps: company, then patient under it, device and job under the
 * patient, then a proxy bound to the job that receives parent table rows, the job data set, order
 * items, legacy order data and owners before it is pushed to the information manager. Every helper
 * reads one sorted DataView; those that set RowFilter reset it to empty before returning, because
 * later steps expect to see all rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// Holds no state between imports apart from the header properties, NextOrderID and appDef,
	/// which each call to Import overwrites or reads again.
	/// </summary>
	class ImportBdxFilesV2 : ImportFilesBase
	{
		/// <summary>
		/// FieldName values of the rows whose ObjectName is Application, in view order; stays null
		/// when the file has no such rows.
		/// </summary>
		private ArrayList appDef;

		#region Constructors

		/// <summary>
		/// This form leaves InformationManager null, so it has to be assigned before Import, which
		/// dereferences it while building items.
		/// </summary>
		public ImportBdxFilesV2() { }
		public ImportBdxFilesV2(IInformationManager informationManager)
		{
			InformationManager = informationManager;
		}

		#endregion

		#region Properties

		public IInformationManager InformationManager { get; set; }
		/// <summary>
		/// Set from the DataSet name; GetLegacyOrderData only loads legacy order data when
		/// StringUtilities.StrEq matches it to bd4, and the job item stores it as FileType.
		/// </summary>
		public string FileDataType { get; private set; }
		public string OriginalFileName { get; private set; }
		public string ProductVersion { get; private set; }
		public string CustomerLanguage { get; private set; }
		/// <summary>
		/// Read but never changed here: it becomes the proxy's OrderID and the ID of both order
		/// items created under the job.
		/// </summary>
		public int NextOrderID { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Returns the job item; the device, patient and company items hang above it as its
		/// parents, and the order items hang below it as its children.
		/// </summary>
		public IInformationItem Import(DataSet ds)
		{
			FileType(ds);

			// The view is sorted by ObjectName, then FieldName, and is shared by every helper
			// below, which narrow it with RowFilter.
			DataView dataView = ImportView(ds);

			FileDataType = ds.DataSetName;
			OriginalFileName = ObjToString(GetValue("FileName", "fileName", dataView));
			ProductVersion = ObjToString(GetValue("DataStation", "Version", dataView));
			CustomerLanguage = ObjToString(GetValue("DataStation", "CustomerLanguage", dataView));

			GetAppDef(dataView);

			// The company has to exist first because the patient is added beneath it, and the
			// address helper adds its child to it.
			IInformationItem companyItem = GetCompanyDetails(dataView);
			GetCompanyAddressDetails(dataView, companyItem);

			IInformationItem patientItem = GetPatientDetails(dataView, companyItem);
			GetPatientAddressDetails(dataView, patientItem);

			IInformationItem jobItem = GetJobDetails(dataView, patientItem);

			// The proxy is bound to the job item, so it can only be made after GetJobDetails has
			// built that item.
			DataBlobProxy dataBlobProxy = CreateDataBlobProxy(jobItem);

			// we need to set the JobIndex row (created by GetJobDetails) now that we have a proxy for it
			SetParentDataInBlobProxy(dataBlobProxy, dataView);

			// Job data is loaded after the parent rows are written, so the proxy already holds its
			// JobIndex values when the job data set is set.
			GetJobData(dataView, jobItem, dataBlobProxy);
			GetOrderDetails(dataView, jobItem);

			// The legacy order item needs the job as its parent, and its order data goes into the
			// same proxy.
			IInformationItem legacyOrderItem = GetLegacyOrderDetails(dataView, jobItem);
			GetLegacyOrderData(dataView, legacyOrderItem, dataBlobProxy);

			GetLegacyDataBlobOwner(dataView, dataBlobProxy);

			// Runs only after every section has been placed in the proxy, so the manager receives
			// the complete blob in one update.
			dataBlobProxy.UpdateInformationManager(true);

			return jobItem;
		}

		/// <summary>
		/// Copies plain field rows into the proxy's parent tables. A row is used only when Extra is
		/// null or the string nothing. A missing cell reads back as DBNull, not null, so a row with
		/// an empty Extra is skipped as well. Each table gets exactly one row: its existing first
		/// row, or a new row that is added after its first field is set. Values pass through
		/// ConvertSpecialValue first, then the column type's converter.
		/// </summary>
		private void SetParentDataInBlobProxy(DataBlobProxy dataBlobProxy, DataView dv)
		{
			Console.WriteLine(dv.ToString());


			DataSet parentDataSet = dataBlobProxy.GetParentDataSet();
			// Only rows created here are cached. A table that already had rows is found again
			// through Rows[0] on each pass.
			Dictionary<string, DataRow> dataRowMap = new Dictionary<string,DataRow>();
			
			foreach (DataRowView dataRow in dv)
			{
				// Rows with real Extra text hold sub-properties such as address parts, which
				// GetExtraValue reads instead.
				object extraInfo = dataRow["Extra"];
				string extraString = extraInfo as string;
				if (extraInfo != null && extraString != "nothing")
				{
					continue;
				}

				string objectSectionName = dataRow["ObjectName"] as string;
				string tableName;
            	// JobIndex has been substitued for JobDetails elsewhere
				// we need to do this here in order to get the data in the 
				// correct place when importing legacy files.
				switch (objectSectionName) {
					case "JobDetails":      tableName = "JobIndex"; break; 
					case "OrderInfo":       tableName = "Orders"; break;
					default:                tableName = objectSectionName; break;
				}
				string fieldName = dataRow["FieldName"] as string;
				string fieldValue = dataRow["Value"] as string;

				// This guard also catches the section name itself being missing, because the
				// default branch passes it through unchanged.
				if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(fieldName))
				{
					continue;
				}

				bool newRowRequired = false;
				DataRow tableRow = null;

				if (parentDataSet.Tables.Contains(tableName))
				{
					DataTable dataTable = parentDataSet.Tables[tableName];

					dataRowMap.TryGetValue(tableName, out tableRow);
					if (tableRow == null)
                    {
                        // A new row is left detached until its field has been assigned; it is
                        // added to the table further down.
                        if(dataTable.Rows.Count > 0)
                        {
                            tableRow = dataTable.Rows[0];
                        }
                        else
                        {
                            newRowRequired = true;
                            tableRow = dataTable.NewRow();
                        }
					}

					// Fields without a matching column are dropped. A new row is still added to
					// its table even when its first field was dropped.
					if (dataTable.Columns.Contains(fieldName))
					{
						TypeConverter converter = TypeDescriptor.GetConverter(dataTable.Columns[fieldName].DataType);
						Object value = null;
						// The row's current value is handed over, so special cases can keep it
						// instead of using the file's text.
						if (!ConvertSpecialValue(tableName, fieldName, fieldValue, tableRow[fieldName], ref value, dataBlobProxy))
						{
							if (fieldValue != null && converter != null)
							{
								// Uses the invariant culture, so a value that the column's type
								// can't parse throws, and that exception passes out of Import.
								value = converter.ConvertFromInvariantString(fieldValue);
							}
						}
						tableRow[fieldName] = value;
					}

					// For example, two Orders rows against an empty Orders table: the first
					// creates, fills, adds and caches the row; the second finds it in the cache
					// and only sets its field.
					if (newRowRequired) {
						dataTable.Rows.Add (tableRow);
						dataRowMap [tableName] = tableRow;
					}
				}
			}
		}

		/// <summary>
		/// Returns true when it has settled rowValue itself, in which case the caller skips the
		/// type converter. Any other table or field returns false and leaves rowValue untouched.
		/// </summary>
		private bool ConvertSpecialValue(string tableName, string fieldName, string value, object originalValue, ref object rowValue, DataBlobProxy dataBlobProxy)
		{
			bool specialValue = false;
			if (tableName == "PatientDetails")
			{
				if (fieldName == "Gender")
				{
					// Any text other than male or female, including null, maps to notKnown, so a
					// Gender cell is always filled.
					if (value == "male")
					{
						rowValue = (int)PatientGender.male;
						specialValue = true;
					}
					else if (value == "female")
					{
						rowValue = (int)PatientGender.female;
						specialValue = true;
					}
					else
					{
						rowValue = (int)PatientGender.notKnown;
						specialValue = true;
					}
				}
			}
			else if (tableName == "JobIndex")
			{
				if (fieldName == "Deliverables")
				{
					// offTheShelf gives 2, custom gives 1, and anything else, including null,
					// gives 0.
					if (value == "offTheShelf")
					{
						rowValue = 2;
						specialValue = true;
					}
					else if (value == "custom")
					{
						rowValue = 1;
						specialValue = true;
					}
					else
					{
						rowValue = 0;
						specialValue = true;
					}
				}
			}
			else if (tableName == "Orders")
			{
				// These three IDs keep whatever the row already holds, so the file's values never
				// replace them. On a freshly created row, that is the column's default.
				if (fieldName == "JobID")
				{
					rowValue = originalValue;
					specialValue = true;
				}
				else if (fieldName == "OrderID")
				{
					rowValue = originalValue;
					specialValue = true;
				}
				else if (fieldName == "AddressID")
				{
					rowValue = originalValue;
					specialValue = true;
				}
			}
			return specialValue;
		}

        /// <summary>
        /// The manager, job item and NextOrderID are assigned before Initialise is called on the
        /// new proxy.
        /// </summary>
        private DataBlobProxy CreateDataBlobProxy(IInformationItem jobItem)
        {
            DataBlobProxy dataBlobProxy = new DataBlobProxy();
            dataBlobProxy.InformationManager = InformationManager;
            dataBlobProxy.RelatedInformationItem = jobItem;
            dataBlobProxy.OrderID = NextOrderID;
            dataBlobProxy.Initialise();

            return dataBlobProxy;
        }

		/// <summary>
		/// Only for bd4 files. OrderData holds XML with an inline schema that becomes the order
		/// data set of the proxy's most recent order. Any exception thrown while reading it or
		/// handing it to the proxy is caught and printed. A malformed blob therefore leaves the
		/// order data unset while the import continues.
		/// </summary>
		private void GetLegacyOrderData(DataView dv, IInformationItem orderItem, DataBlobProxy dataBlobProxy)
		{
			if (StringUtilities.StrEq(FileDataType, "bd4"))
			{
				string orderData = ObjToString(GetValue("DataBlob", "OrderData", dv));

				if (!string.IsNullOrEmpty (orderData)) {
					DataSet ds = new DataSet ();
					ds.Locale = CultureInfo.InvariantCulture;
					StringReader sr = new StringReader (orderData);

					try {
						ds.ReadXml (sr, XmlReadMode.ReadSchema);

						orderItem.GetValueAsInt ("OrderID", 0);
						
						dataBlobProxy.SetOrderDataSet (GetMostRecentOrderID (dataBlobProxy), ds);
						orderData = ObjToString (GetValue ("OrderInfo", "DateSent", dv));
						DateTime result;
						// DateSent is parsed with the invariant culture. If it fails to parse, the
						// parent order value is simply not set.
						if (DateTime.TryParse (orderData, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)) {
							dataBlobProxy.SetParentOrderValue ("DateSent", GetMostRecentOrderID (dataBlobProxy), result);
						}
					} catch (Exception e) {
						Console.WriteLine (e.Message);
					}
				}
			}
		}

		/// <summary>
		/// Falls back to 99 when the proxy reports no order, so callers always get an ID to store
		/// under.
		/// </summary>
		private int GetMostRecentOrderID(IDataBlobProxy dataBlobProxy)
		{
			int orderID = 99;

			IDataBlobOrderSection dataBlobOrder = dataBlobProxy.GetMostRecentOrder();
			if (dataBlobOrder != null)
			{
				orderID = dataBlobOrder.OrderID;
			}
			return orderID;
		}

		/// <summary>
		/// Builds the Order item, named by NextOrderID, under the job. When an ApplicationState
		/// item exists, the order's Guid is recorded there as OrderImportGUID. Shipping and
		/// technician values come from Extra cells. A missing part comes back as an empty string,
		/// not null.
		/// </summary>
		private IInformationItem GetOrderDetails(DataView dv, IInformationItem jobItem)
		{
			IInformationItemType informationItemType = new InformationItemType(Guid.Parse("5BC77AA0-8EA5-4C0C-9DB2-99293EF851D1"), "Order");

			int orderID = NextOrderID;
			string orderCustomerOrderRef = ObjToString(GetValue("OrderInfo", "CustomerOrderRef", dv));

			IInformationItem orderItem = new InformationItem(orderID.ToString(), informationItemType);
			jobItem.AddItem(orderItem);
			IInformationItem applicationState = InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
			if (applicationState != null)
			{
				applicationState.SetValue("OrderImportGUID", orderItem.Guid);
			}

			orderItem.SetValue("Reference", orderCustomerOrderRef);

			// ShippingAddress
			string addressLine1 = GetShippingAddressValue(dv, "Address");
			orderItem.SetValue("AddressLine1", addressLine1);

			string city = GetShippingAddressValue(dv, "City");
			orderItem.SetValue("City", city);

			string postcodeZip = GetShippingAddressValue(dv, "PostCode");
			orderItem.SetValue("PostcodeZIP", postcodeZip);

			string country = GetShippingAddressValue(dv, "Country");
			orderItem.SetValue("Country", country);

			string email = GetShippingAddressValue(dv, "Email");
			orderItem.SetValue("EmailAddress", email);

			string phoneBusiness = GetShippingAddressValue(dv, "Phone");
			orderItem.SetValue("PhoneBusiness", phoneBusiness);

			string phoneMobile = GetShippingAddressValue(dv, "Mobile");
			orderItem.SetValue("PhoneMobile", phoneMobile);

			string phoneFax = GetShippingAddressValue(dv, "Fax");
			orderItem.SetValue("PhoneFax", phoneFax);

			// JobName takes the job item's ID, which GetJobDetails set to the customer's job
			// reference.
			orderItem.SetValue("JobName", jobItem.ID);

			if (jobItem.Parent != null && jobItem.Parent.ItemType.Name == "Device")
			{
				orderItem.SetValue("DeviceID", jobItem.Parent.ID);
			}

			// DateRequired and OrderCreatedDate pass DateTime.Now to ConvertToDateTime, while
			// DateSent and DateForwarded pass DateTime.MinValue. The forwarding check below
			// depends on that MinValue.
			DateTime shippingDate = ConvertToDateTime(GetValue("OrderInfo", "DateRequired", dv), DateTime.Now);
			orderItem.SetValue("ShippingDate", shippingDate);

			DateTime dateSent = ConvertToDateTime(GetValue("OrderInfo", "DateSent", dv), DateTime.MinValue);
			orderItem.SetValue("DateSent", dateSent);

			DateTime orderCreationDate = ConvertToDateTime(GetValue("OrderInfo", "OrderCreatedDate", dv), DateTime.Now);
			orderItem.SetValue("OrderCreationDate", orderCreationDate);

			DateTime dateForwarded = ConvertToDateTime(GetValue("OrderInfo", "DateForwarded", dv), DateTime.MinValue);
			orderItem.SetValue("DateForwarded", dateForwarded);

			object oPartDelivery = GetValue("OrderInfo", "PartDelivery", dv);
			// Only a boxed bool is used; text such as true leaves CompleteDelivery unset. For
			// example, PartDelivery true stores CompleteDelivery false.
			if (oPartDelivery is bool)
			{
				bool partDelivery = (bool)oPartDelivery;
				bool completeDelivery = !partDelivery;
				orderItem.SetValue("CompleteDelivery", completeDelivery);
			}

			string orderNote = ObjToString(GetValue("OrderInfo", "OrderNote", dv));
			orderItem.SetValue("OrderNote", orderNote);

			// Technician
			string contactPersonLastName = GetTechnicianValue(dv, "LastName");
			orderItem.SetValue("ContactPersonLastName", contactPersonLastName);
			string contactPersonFirstName = GetTechnicianValue(dv, "FirstName");
			orderItem.SetValue("ContactPersonFirstName", contactPersonFirstName);
			// The contact email is the shipping address email read above, not a technician field.
			orderItem.SetValue("ContactPersonEmail", email);

			// Forwarding info
			if (dateForwarded > DateTime.MinValue)
			{
				string forwardingContactPersonEmail = GetCompanyAddressValue(dv, "Email");
				if (forwardingContactPersonEmail != null)
				{
					orderItem.SetValue("ForwardingContactPersonEmail", forwardingContactPersonEmail);
				}
			}

			return orderItem;
		}

		/// <summary>
		/// Builds a LegacyOrderDefinition item under the job with the same NextOrderID name as the
		/// Order item, plus an Address child called OrderShippingAddress. Unlike GetOrderDetails,
		/// DateSent here passes DateTime.Now, and PartDelivery is kept as text.
		/// </summary>
		private IInformationItem GetLegacyOrderDetails(DataView dv, IInformationItem jobItem)
		{
			IInformationItemType informationItemType = new InformationItemType(Guid.Parse("BF5804EE-2798-49E8-9DA8-348B3111E189"), "LegacyOrderDefinition");

			int orderID = NextOrderID;
			IInformationItem orderItem = new InformationItem(orderID.ToString(), informationItemType);
			jobItem.AddItem(orderItem);

			IInformationItemType infoItemTypeAddress = InformationManager.InformationTypeProvider.GetInformationItemType("Address");
			IInformationItem orderShippingAddressItem = new InformationItem("OrderShippingAddress", infoItemTypeAddress);

			orderItem.AddItem(orderShippingAddressItem);

			// ShippingAddress
			string contactName = GetShippingAddressValue(dv, "ContactName");
			orderShippingAddressItem.SetValue("ContactName", contactName);

			string addressLine1 = GetShippingAddressValue(dv, "Address");
			orderShippingAddressItem.SetValue("AddressLine1", addressLine1);

			string city = GetShippingAddressValue(dv, "City");
			orderShippingAddressItem.SetValue("City", city);

			string postcodeZip = GetShippingAddressValue(dv, "PostCode");
			orderShippingAddressItem.SetValue("PostcodeZIP", postcodeZip);

			string country = GetShippingAddressValue(dv, "Country");
			orderShippingAddressItem.SetValue("Country", country);

			string email = GetShippingAddressValue(dv, "Email");
			orderShippingAddressItem.SetValue("Email", email);

			string phoneFax = GetShippingAddressValue(dv, "Fax");
			orderShippingAddressItem.SetValue("PhoneFax", phoneFax);

			string phoneMobile = GetShippingAddressValue(dv, "Mobile");
			orderShippingAddressItem.SetValue("PhoneMobile", phoneMobile);

			string phone = GetShippingAddressValue(dv, "Phone");
			orderShippingAddressItem.SetValue("PhoneBusiness", phone);

			string addressGUID = GetShippingAddressValue(dv, "AddressGUID");
			orderShippingAddressItem.SetValue("LegacyAddressGuid", addressGUID);

			string addressType = GetShippingAddressValue(dv, "AddressType");
			orderShippingAddressItem.SetValue("LegacyAddressType", addressType);

			// Technician
			string lastName = GetTechnicianValue(dv, "LastName");
			orderItem.SetValue("OrderTechnicianLastname", lastName);
			string firstName = GetTechnicianValue(dv, "FirstName");
			orderItem.SetValue("OrderTechnicianFirstname", firstName);
			string guid = GetTechnicianValue(dv, "TechnicianGUID");
			orderItem.SetValue("OrderTechnicianGuid", guid);

			DateTime required = ConvertToDateTime(GetValue("OrderInfo", "DateRequired", dv), DateTime.Now);
			orderItem.SetValue("OrderDateRequired", required);

			DateTime dataSent = ConvertToDateTime(GetValue("OrderInfo", "DateSent", dv), DateTime.Now);
			orderItem.SetValue("OrderDataSent", dataSent);

			string orderCustomerOrderRef = ObjToString(GetValue("OrderInfo", "CustomerOrderRef", dv));
			orderItem.SetValue("OrderCustomerOrderRef", orderCustomerOrderRef);

			DateTime created = ConvertToDateTime(GetValue("OrderInfo", "OrderCreatedDate", dv), DateTime.Now);
			orderItem.SetValue("OrderCreatedDate", created);

			string partDelivery = ObjToString(GetValue("OrderInfo", "PartDelivery", dv));
			orderItem.SetValue("OrderPartDelivery", partDelivery);

			string customerLanguage = ObjToString(GetValue("OrderInfo", "CustomerLanguage", dv));
			orderItem.SetValue("OrderCustomerLanguage", customerLanguage);

			string orderGuid = ObjToString(GetValue("OrderInfo", "OrderGUID", dv));
			orderItem.SetValue("OrderOrderGuid", orderGuid);

			orderItem.SetValue("OrderID", orderID);

			// skip jobid, addressid, technician id

			string jobId = ObjToString(GetValue("OrderInfo", "JobID", dv));
			string billingAddressId = ObjToString(GetValue("OrderInfo", "AddressID", dv));
			string technicianId = ObjToString(GetValue("OrderInfo", "TechnicianID", dv));

			return orderItem;
		}

		private static string GetTechnicianValue(DataView dv, string propertyName)
		{
			return GetExtraValue(dv, "OrderInfo", "Technician", propertyName);
		}

		private static string GetShippingAddressValue(DataView dv, string propertyName)
		{
			return GetExtraValue(dv, "OrderInfo", "ShippingAddress", propertyName);
		}

		/// <summary>
		/// Sub-properties are stored as rows whose Value names the property and whose Extra holds
		/// its text. For example, ObjectName OrderInfo, FieldName ShippingAddress, Value City and
		/// Extra holding the city yields that city when propertyName is City. With no match the
		/// result is an empty string. The filter is reset to empty afterwards, which also discards
		/// any filter the caller had set.
		/// </summary>
		private static string GetExtraValue(DataView dv, string objectName, string fieldName, string propertyName)
		{
			string propertyValue = string.Empty;

			dv.RowFilter = "ObjectName='" + objectName + "' AND FieldName='" + fieldName + "' AND Value='" + propertyName + "'";

			if (dv.Count > 0)
			{
				propertyValue = ObjToString(dv[0]["Extra"]);
			}

			dv.RowFilter = string.Empty;

			return propertyValue;
		}

		/// <summary>
		/// The blob may carry leading text before its XML, so everything before the first '&lt;' is
		/// cut. Nothing here catches errors, so malformed job XML throws out of Import.
		/// </summary>
		private void GetJobData(DataView dv, IInformationItem jobItem, DataBlobProxy dataBlobProxy)
		{
			string jobData = ObjToString(GetValue("DataBlob", "JobData", dv));

			jobData = jobData.Substring(OpeningBracketIndex(jobData));

			if (!string.IsNullOrEmpty(jobData))
			{
				DataSet ds = new DataSet();
				ds.Locale = CultureInfo.InvariantCulture;
				StringReader sr = new StringReader(jobData);
				ds.ReadXml(sr, XmlReadMode.ReadSchema);

				dataBlobProxy.SetJobDataSet(ds);
			}
		}

		/// <summary>
		/// Returns 0 for null, empty or bracket-free text, so Substring keeps the whole string. For
		/// abc&lt;x&gt;, IndexOf gives 3 and the cut leaves &lt;x&gt;.
		/// </summary>
		private int OpeningBracketIndex(string str)
		{
			int index = 0;
			if (!string.IsNullOrEmpty(str))
			{
				index = str.IndexOf('<');
			}
			if (index < 0)
				return 0;
			else
				return index;
		}

		/// <summary>
		/// Creates a device item with a new random Guid, named by CustomersJobRef and typed by the
		/// converted JobType, under the patient. The job item goes under it, using the file's
		/// JobGUID and the same name. Device and job each get a Metadata child with the same
		/// created and modified dates. Missing dates default to today at midnight.
		/// </summary>
		private IInformationItem GetJobDetails(DataView dv, IInformationItem patientItem)
		{
			string jobType = ConvertJobType(ObjToString(GetValue("JobDetails", "JobType", dv)));

			DateTime dateCreated = ConvertToDateTime(ObjToString(GetValue("JobDetails", "DateCreated", dv)), DateTime.Now.Date);
			DateTime dateModified = ConvertToDateTime(GetValue("JobDetails", "DateSaved", dv), DateTime.Now.Date);
			ConvertToDateTime(GetValue("JobDetails", "ImportDate", dv), DateTime.Now.Date);
			string jobGUID = ObjToString(GetValue("JobDetails", "JobGUID", dv));
			string customersJobRef = ObjToString(GetValue("JobDetails", "CustomersJobRef", dv));

			IInformationItemType infoItemTypeDevice = ImportTools.DeviceItemType(InformationManager);
			IInformationItem deviceItem = new InformationItem(Guid.NewGuid(), customersJobRef, infoItemTypeDevice);
			deviceItem.SetValue("DeviceType", jobType);
			patientItem.AddItem(deviceItem);

			IInformationItemType infoItemTypeJob = ImportTools.JobItemType(InformationManager);
			IInformationItem jobItem = new InformationItem(ParseGuidStr(jobGUID), customersJobRef, infoItemTypeJob);
			deviceItem.AddItem(jobItem);

			jobItem.SetValue("CustomersJobRef", ObjToString(GetValue("JobDetails", "CustomersJobRef", dv)));
			jobItem.SetValue("InitialCreationDate", dateCreated);
			jobItem.SetValue("Deliverables", ConvertDeliverables(ObjToString(GetValue("JobDetails", "Deliverables", dv))).ToString());
			jobItem.SetValue("Remarks", ObjToString(GetValue("JobDetails", "Notes", dv)));
			jobItem.SetValue("FileType", FileDataType);
			// Records today's date, not the file's ImportDate field.
			jobItem.SetValue("ImportDate", DateTime.Now.Date);

			IInformationItem deviceMetadataItem = InformationManager.AddItem(deviceItem, "Metadata", "Metadata");
			deviceMetadataItem.SetValue("DateImported", DateTime.Now.Date);
			deviceMetadataItem.SetValue("DateCreated", dateCreated);
			deviceMetadataItem.SetValue("DateModified", dateModified);

			IInformationItem jobMetadataItem = InformationManager.AddItem(jobItem, "Metadata", "Metadata");
			jobMetadataItem.SetValue("DateImported", DateTime.Now.Date);
			jobMetadataItem.SetValue("DateCreated", dateCreated);
			jobMetadataItem.SetValue("DateModified", dateModified);

			return jobItem;
		}

		private void GetPatientAddressDetails(DataView dv, IInformationItem patientItem)
		{
			dv.RowFilter = "ObjectName='PatientDetails' AND FieldName='PatientAddress'";
			if (dv.Count > 0)
			{
				foreach (DataRowView row in dv)
				{
					string patientPostcode = ObjToString(row["Value"]);
					string locationPostcodeExtra = ObjToString(row["Extra"]);

				}
			}

			dv.RowFilter = string.Empty;
		}

		/// <summary>
		/// The address item is created only if at least one CompanyAddress row exists. The
		/// GetCompanyAddressValue calls inside replace that filter, which no longer matters once
		/// the count has been checked.
		/// </summary>
		private void GetCompanyAddressDetails(DataView dv, IInformationItem companyItem)
		{
			IInformationItemType informationItemType = ImportTools.AddressItemType(InformationManager);

			string countryID = StringToObj<string>(ObjToString(GetValue("CompanyDetails", "CountryID", dv)));

			string customerNumber = StringToObj<string>(ObjToString(GetValue("CompanyDetails", "CustomerNumber", dv)));

			dv.RowFilter = "ObjectName='CompanyDetails' AND FieldName='CompanyAddress'";
			if (dv.Count > 0)
			{
				string addressName = "CompanyAddress";
				IInformationItem companyAddressItem = InformationManager.AddItem(companyItem, addressName, informationItemType);

				companyAddressItem.SetValue("ContactName", string.Empty);
				companyAddressItem.SetValue("City", GetCompanyAddressValue(dv, "City"));
				companyAddressItem.SetValue("AddressLine1", GetCompanyAddressValue(dv, "Address"));
				companyAddressItem.SetValue("AddressLine2", string.Empty);
				companyAddressItem.SetValue("StateCounty", GetCompanyAddressValue(dv, "StateCounty"));
				companyAddressItem.SetValue("PostcodeZIP", GetCompanyAddressValue(dv, "PostCode"));

				// A CountryID field on the company takes precedence; otherwise the Country part of
				// the company address is stored as the ID.
				if (string.IsNullOrEmpty(countryID))
				{
					companyAddressItem.SetValue("CountryID", GetCompanyAddressValue(dv, "Country"));
				}
				else {
					companyAddressItem.SetValue("CountryID", countryID);
				} 
				// Phone slots are fixed by position: 1 is phone, 2 is fax and 3 is mobile.
				companyAddressItem.SetValue("Phone1Description", "Phone");
				companyAddressItem.SetValue("Phone1", GetCompanyAddressValue(dv, "Phone"));
				companyAddressItem.SetValue("Phone2Description", "Fax");
				companyAddressItem.SetValue("Phone2", GetCompanyAddressValue(dv, "Fax"));
				companyAddressItem.SetValue("Phone3Description", "Mobile");
				companyAddressItem.SetValue("Phone3", GetCompanyAddressValue(dv, "Mobile"));
				companyAddressItem.SetValue("Email", GetCompanyAddressValue(dv, "Email"));
			}
			dv.RowFilter = string.Empty;
		}

		private static string GetCompanyAddressValue(DataView dv, string propertyName)
		{
			return GetExtraValue(dv, "CompanyDetails", "CompanyAddress", propertyName);
		}

		/// <summary>
		/// Builds the patient under the company with a fixed item ID. A PatientGUID that yields
		/// Guid.Empty is replaced by a new Guid, so every import has a distinct patient Guid. The
		/// file's Reference field becomes InsuranceNumber.
		/// </summary>
		private IInformationItem GetPatientDetails(DataView dv, IInformationItem companyItem)
		{
			IInformationItemType informationItemType = ImportTools.PatientItemType(InformationManager);

			Guid patientGUID = StringToObj<Guid>(ObjToString(GetValue("PatientDetails", "PatientGUID", dv)));

			if (patientGUID == Guid.Empty)
				patientGUID = Guid.NewGuid();

			string patientItemId = "File Import Patient";

			IInformationItem patientItem = new InformationItem(patientGUID, patientItemId, informationItemType);
			companyItem.AddItem(patientItem);

			string firstName = ObjToString(GetValue("PatientDetails", "FirstName", dv));
			patientItem.SetValue("FirstName", firstName);
			string lastName = ObjToString(GetValue("PatientDetails", "LastName", dv));
			patientItem.SetValue("LastName", lastName);
			PatientGender patientGender = DS6DataImportTools.ConvertToGender(GetValue("PatientDetails", "Gender", dv));
			// The gender goes through its integer value, so 1 stores female, 2 stores male, and 0
			// stores an empty string.
			patientItem.SetValue("Gender", GenderString((int)patientGender));
			string insuranceNumber = ObjToString(GetValue("PatientDetails", "Reference", dv));
			patientItem.SetValue("InsuranceNumber", insuranceNumber);

			return patientItem;
		}

		/// <summary>
		/// Any number other than 1 or 2 also gives an empty string.
		/// </summary>
		private static string GenderString(int gender)
		{
			string genderString = string.Empty;

			switch (gender)
			{
				case 0:
					genderString = string.Empty;
					break;
				case 1:
					genderString = "female";
					break;
				case 2:
					genderString = "male";
					break;
			}

			return genderString;
		}

		/// <summary>
		/// The company is not attached to any parent, so it ends up as the root of the imported
		/// tree. Its item ID is the customer number, or File Import Company when that is empty.
		/// </summary>
		private IInformationItem GetCompanyDetails(DataView dv)
		{
			IInformationItem companyItem = null;
			IInformationItemType informationItemType = ImportTools.CompanyItemType(InformationManager);

			Guid companyGUID = StringToObj<Guid>(ObjToString(GetValue("CompanyDetails", "CompanyGUID", dv)));
			if (companyGUID == Guid.Empty)
			{
				companyGUID = Guid.NewGuid();
			}

			string customerNumber = StringToObj<string>(ObjToString(GetValue("CompanyDetails", "CustomerNumber", dv)));
			if (string.IsNullOrEmpty(customerNumber))
			{
				customerNumber = "File Import Company";
			}

			companyItem = new InformationItem(companyGUID, customerNumber, informationItemType);
			string companyName = StringToObj<string>(ObjToString(GetValue("CompanyDetails", "CompanyName", dv)));
			string businessUnitId = StringToObj<string>(ObjToString(GetValue("CompanyDetails", "BusinessUnitID", dv)));

			// The business unit is appended after a space. For example, name North with unit 7
			// gives North 7; without a unit the name is stored alone.
			if (!string.IsNullOrEmpty(businessUnitId))
			{
				companyItem.SetValue("Name", companyName + " " + businessUnitId);
			}
			else
		    {
				companyItem.SetValue("Name", companyName);
			}

			companyItem.SetValue("Email", GetCompanyAddressValue(dv, "Email"));

			string countryID = StringToObj<string>(ObjToString(GetValue("CompanyDetails", "CountryID", dv)));
			companyItem.SetValue("CountryID", countryID);

			return companyItem;
		}

		/// <summary>
		/// If the file has no Application rows, appDef keeps its previous value rather than being
		/// cleared.
		/// </summary>
		private void GetAppDef(DataView dv)
		{
			dv.RowFilter = "ObjectName='Application'";
			if (dv.Count > 0)
			{
				appDef = new ArrayList();
				foreach (DataRowView row in dv)
				{
					appDef.Add(row["FieldName"]);
				}
			}

			dv.RowFilter = string.Empty;
		}

		/// <summary>
		/// Each DataBlobOwner row registers one owner: FieldName is the path, Value is the ID, and
		/// Extra is parsed into the owner's Guid.
		/// </summary>
		private void GetLegacyDataBlobOwner(DataView dv, DataBlobProxy dataBlobProxy)
		{
			dv.RowFilter = "ObjectName='DataBlobOwner'";

			foreach (DataRowView row in dv)
			{
				string path = ObjToString(row["FieldName"]);
				string id = ObjToString(row["Value"]);
				string unused = ObjToString(row["Extra"]);
				Guid guid = ParseGuidStr(unused);

				dataBlobProxy.AddOwner(path, id, guid);
			}

			dv.RowFilter = string.Empty;
		}

		/// <summary>
		/// Only the first table is read. Sorting by ObjectName and then FieldName keeps all rows of
		/// a section together.
		/// </summary>
		private static DataView ImportView(DataSet ds)
		{
			return new DataView(ds.Tables[0]) { Sort = "ObjectName, FieldName" };
		}

		/// <summary>
		/// BD4 maps to BDXFileV2, OBD maps to OBXFileV2, and any other name maps to unknown.
		/// </summary>
		private static DSFileType FileType(DataSet ds)
		{
			DSFileType dsFileType = DSFileType.unknown;

			if (StringUtilities.StrEq(ds.DataSetName, "BD4"))
			{
				dsFileType = DSFileType.BDXFileV2;
			}
			else if (StringUtilities.StrEq(ds.DataSetName, "OBD"))
			{
				dsFileType = DSFileType.OBXFileV2;
			}

			return dsFileType;
		}

		/// <summary>
		/// Returns 20 when there is no manager; otherwise it returns the RegisteredEdition value
		/// from ApplicationState, with 20 as the default.
		/// </summary>
		private int CurrentEdition()
		{
			int Edition = 20;

			if (InformationManager != null)
			{
			  IInformationItem appState = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState", false);
			  Edition = appState.GetValueAsInt("RegisteredEdition", 20);
			}

			return Edition;
		}
		#endregion
	}
}
