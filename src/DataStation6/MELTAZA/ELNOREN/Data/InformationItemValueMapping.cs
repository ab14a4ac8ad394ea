/*
 * Holds one mapping between a source and a target information item, with the item identifiers
 * stored as bindable WPF dependency properties and the property names and direction flag stored as
 * plain properties.
 */
using System.Windows;

namespace MELTAZA.ELNOREN.Data
{
	public class InformationItemValueMapping : DependencyObject
	{
		public string SourceBindableInformationItem
		{
			get { return  (string)GetValue(SourceBindableInformationItemProperty); }
			set { SetValue(SourceBindableInformationItemProperty, value); }
		}

		/// <summary>
		/// Registered without metadata, so the value is null until something sets it.
		/// </summary>
		public static readonly DependencyProperty SourceBindableInformationItemProperty =
			DependencyProperty.Register("SourceBindableInformationItem", typeof(string), typeof(InformationItemValueMapping));

        public string TargetBindableInformationItem
        {
            get { return (string)GetValue(TargetBindableInformationItemProperty); }
            set { SetValue(TargetBindableInformationItemProperty, value); }
        }

        public static readonly DependencyProperty TargetBindableInformationItemProperty =
            DependencyProperty.Register("TargetBindableInformationItem", typeof(string), typeof(InformationItemValueMapping));

		public InformationItemValueMapping()
        {
            // New mappings are two-way unless a caller sets this to false.
            this.TwoWayMapping = true;
        }

        /// <summary>
        /// Plain auto-properties, so, unlike the two item identifiers, these cannot be WPF binding
        /// targets.
        /// </summary>
        public string SourcePropertyName { get; set; }
        public string TargetPropertyName { get; set; }

        public bool TwoWayMapping { get; set; }
    }

    /// <summary>
    /// Adds nothing to List.
    /// </summary>
    public class InformationItemValueMappingCollection : System.Collections.Generic.List<InformationItemValueMapping>
    {

    }
}
