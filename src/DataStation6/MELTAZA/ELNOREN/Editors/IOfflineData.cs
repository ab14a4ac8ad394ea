using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Logging of the dynamic arm settings.
	/// </summary>
	public interface IDynamicArmSettings
	{
		bool LogEnabled { get; }
		void Log(string strMsg);
	}

	/// <summary>
	/// What the ElbowSoft editor gives the offline data: the job's data blob, its UI values and its log.
	/// </summary>
	public interface IOfflineData
	{
		IDataAccessible MyDataBlobEx { get; }
		bool TransferUIvalues2OfflineData(ref DynamicArmSettings oSettings);
		void TransferOfflineData2UIvalues(DynamicArmSettings oSettings);
		bool LogEnabled { get; }
		void Log(string strMsg);
	}
}
