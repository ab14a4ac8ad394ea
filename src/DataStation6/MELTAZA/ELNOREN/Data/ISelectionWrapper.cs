using System;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// A group or smart group with the flag whether it is shown, for the groups option page.
	/// </summary>
	public interface ISelectionWrapper
	{
		string DisplayText { get; }

		Guid Guid { get; }

		bool IsSelected { get; set; }
	}
}
