/*
 * Contract for a filter entry that carries a label, name, value and cost, reports whether it has a
 * value, supplies its own WPF control and exposes a FilterChanged event.
 */
using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
	public interface IFlexibleFilterItem
	{
		string DisplayLabel { get; set; }
		string FilterName { get; set; }
		object FilterValue { get; set; }
		bool HasValue { get; }
		double FilterCost { get; set; }
		event EventHandler<EventArgs> FilterChanged;
		FrameworkElement GetFilterControl();
	}
}
