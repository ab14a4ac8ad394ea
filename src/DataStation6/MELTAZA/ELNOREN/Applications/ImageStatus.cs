namespace MELTAZA.ELNOREN.Applications
{
	/// <summary>
	/// State of an Images record; a new record starts as unknwon.
	/// </summary>
	public enum ImageStatus
	{
		unknwon
	}
}
