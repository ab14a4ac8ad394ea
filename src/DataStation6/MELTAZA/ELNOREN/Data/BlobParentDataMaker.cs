using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Data.Common;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// BlobParentDataMaker loads the parent data definition, which describes the
	/// master-detail levels of data from company to patient to job to order
	/// level data. This is defined in the ParentData.xml resource embedded in
	/// this assembly.
	/// </summary>
	public class BlobParentDataMaker
	{
		private BlobParentDataMaker() {}
		
		/// <summary>
		/// Loads the level definitions into a new DataSet, hands it to the blob, then names the
		/// links. Relation names are set after the view so they apply to the loaded levels.
		/// </summary>
		public static void ParentData(DataBlob dataBlob)
		{
			DataSet headData = new DataSet("ParentData");
            // InvariantCulture keeps XML parsing of numbers and dates the same on every machine
            // locale.
            headData.Locale = System.Globalization.CultureInfo.InvariantCulture;
			
			// obtain a masterdata set
			LoadEmbeddedResource(Assembly.GetExecutingAssembly(), "DataBlob.ParentData.xml", headData);
			
			dataBlob.SetParentDataView(headData);
			SetRelationNames(dataBlob);
		}
		
		private static void SetRelationNames(DataBlob dataBlob)
		{
			// Each link goes from parent level to child level: company to patient, patient to job,
			// job to order.
			dataBlob.SetParentDataRelationshipName(ParentDataLevel.pdlPatient, ParentDataLevel.pdlJob, "PatientJob");
			dataBlob.SetParentDataRelationshipName(ParentDataLevel.pdlCompany, ParentDataLevel.pdlPatient, "CompanyPatient");			
			dataBlob.SetParentDataRelationshipName(ParentDataLevel.pdlJob, ParentDataLevel.pdlOrder, "JobOrder");
		}

		private static void LoadEmbeddedResource(Assembly execAssembly, string resourceName, DataSet headData)
		{
			try
			{
				///////////////////////////////////////////////
				// make a data set from one of the embedded xml files
				// in this namespace
				//
				Stream headStream = execAssembly.GetManifestResourceStream(resourceName);

				// RAW stream from an embedded resource --- use it to create a TextReader
				if (headStream != null)
				{
					StreamReader readText = new StreamReader(headStream);
					// Keeps the schema with the DataSet when it is serialized again.
					headData.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
					headData.ReadXml(readText, XmlReadMode.Auto);
					// Marks the loaded rows as unchanged so they count as original data, not
					// pending inserts.
					headData.AcceptChanges();
				}
			}
			catch (Exception e)
			{
				// Errors are only written to the console, so callers still receive a DataSet that
				// may be partly filled or empty.
				Console.WriteLine(e.Message);
			}
		}

	}
}
