namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    using System.Globalization;
    using System.Windows.Data;

    public class CultureAwareBinding : Binding
    {
        /// <summary>
        /// A Template for Bindings that will be converted using the current culture.
        /// </summary>
        public CultureAwareBinding()
        {
            // Captures the culture current when the binding is created. Later culture changes do
            // not affect it.
            this.ConverterCulture = CultureInfo.CurrentCulture;
        }
    }
}
