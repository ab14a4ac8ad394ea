/*
 * Picks a list item's data template from the runtime type of the item, using the first matching
 * type check in order: company, group, smart group, patient, filtered-out summary. Other items go
 * to the base selector. A template property left unset returns null for its type.
 */
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
	public class ClassicListItemTemplateSelector : DataTemplateSelector
	{
		public DataTemplate GroupTemplate { get; set; }
		public DataTemplate SmartGroupTemplate { get; set; }
		public DataTemplate CompanyTemplate { get; set; }
		public DataTemplate PatientTemplate { get; set; }
		public DataTemplate FilteredOutSummaryTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if (item is CompanyViewableItem) {
				return CompanyTemplate;
			}
			else if (item is GroupViewableItem) {
				return GroupTemplate;
			}
			else if (item is SmartGroupViewableItem) {
				return SmartGroupTemplate;
			}
			else if (item is PatientViewableItem) {
				return PatientTemplate;
			}
			else if (item is FilteredOutSummaryViewableItem) {
				return FilteredOutSummaryTemplate;
			}
			else {
				return base.SelectTemplate(item, container);
			}
		}
	}

}
