/*
 * Picks a container style for each tree or list item by its runtime type, checking company, group,
 * smart group, patient, device, job, filtered-out summary and address in that order. Device and
 * job items each have two styles, and the HideJobsLevel and IsProductionMode switches choose
 * between them. Unmatched items fall back to the base selector. Every style is a plain settable
 * property, so any style left unset returns null for its items.
 */
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
	public class SmartListStyleSelectorDS : StyleSelector
	{
		private Style companyStyle;
		private Style groupStyle;
		private Style smartGroupStyle;
		private Style patientStyle;
		private Style deviceStyle;
		private Style deviceStyleIfJobsHidden;
		private Style jobStyle;
		private Style jobStyleProd;
		private Style filteredOutSummaryStyle;
		private Style addressSummaryStyle;
		/// <summary>
		/// Switches device items to DeviceStyleIfJobsHidden; it has no effect on job items.
		/// </summary>
		private bool hideJobsLevel;

		public Style DeviceStyle {
			get {
				return this.deviceStyle;
			}
			set {
				this.deviceStyle = value;
			}
		}

		public Style DeviceStyleIfJobsHidden {
			get {
				return this.deviceStyleIfJobsHidden;
			}
			set {
				this.deviceStyleIfJobsHidden = value;
			}
		}

		public Style JobStyle {
			get {
				return this.jobStyle;
			}
			set {
				this.jobStyle = value;
			}
		}

		public Style JobStyleProd {
			get {
				return this.jobStyleProd;
			}
			set {
				this.jobStyleProd = value;
			}
		}

		public Style PatientStyle {
			get {
				return patientStyle;
			}
			set {
				patientStyle = value;
			}
		}

		public Style CompanyStyle {
			get {
				return companyStyle;
			}
			set {
				companyStyle = value;
			}
		}

		public Style GroupStyle {
			get {
				return groupStyle;
			}
			set {
				groupStyle = value;
			}
		}

		public Style SmartGroupStyle {
			get {
				return smartGroupStyle;
			}
			set {
				smartGroupStyle = value;
			}
		}

		public Style AddressSummaryStyle {
			get {
				return addressSummaryStyle;
			}
			set {
				addressSummaryStyle = value;
			}
		}

		public Style FilteredOutSummaryStyle {
			get {
				return filteredOutSummaryStyle;
			}
			set {
				filteredOutSummaryStyle = value;
			}
		}

		public bool HideJobsLevel {
			get {
				return this.hideJobsLevel;
			}
			set {
				this.hideJobsLevel = value;
			}
		}

		/// <summary>
		/// The switches are read each time a style is selected, so changing them affects only
		/// containers styled afterwards.
		/// </summary>
		public override Style SelectStyle(object item, DependencyObject container) {
			if (item is CompanyViewableItem) {
				return companyStyle;
			}
			else if (item is GroupViewableItem) {
				return groupStyle;
			}
			else if (item is SmartGroupViewableItem) {
				return smartGroupStyle;
			}
			else if (item is PatientViewableItem) {
				return patientStyle;
			}
			else if (item is DeviceViewableItem) {
				// For example, with HideJobsLevel set to true a DeviceViewableItem gets
				// deviceStyleIfJobsHidden, and otherwise it gets deviceStyle.
				if (this.HideJobsLevel) {
					return deviceStyleIfJobsHidden;
				}
				else {
					return deviceStyle;
				}
			}
			else if (item is JobViewableItem) {
				// IsProductionMode set to true gives job items jobStyleProd, and false gives them
				// jobStyle.
				if (IsProductionMode) {
					return jobStyleProd;
				}
				else {
					return jobStyle;
				}
			}
			else if (item is FilteredOutSummaryViewableItem) {
				return filteredOutSummaryStyle;
			}
			else if (item is AddressViewableItem) {
				return this.AddressSummaryStyle;
			}
			else {
				return base.SelectStyle(item, container);
			}
		}

		/// <summary>
		/// Auto-property defaulting to false, which makes job items use JobStyle until it is set.
		/// </summary>
		public bool IsProductionMode { get; set; }
	}
}
