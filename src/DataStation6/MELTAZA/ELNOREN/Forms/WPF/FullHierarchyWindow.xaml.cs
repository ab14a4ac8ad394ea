/*
 * Shows a company hierarchy bound through Companies and filters its items by the text in
 * txtSimpleFilter. ViewableItemFilter is a collection-view filter handler: each IViewableItem
 * decides for itself through IncludeInSimpleFilter, and items of any other type always pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.WPF
{
	/// <summary>
	/// Interaction logic for FullHierarchyWindow.xaml
	/// </summary>
	public partial class FullHierarchyWindow : Window
	{
		#region Xaml dependency Properties
		public static readonly DependencyProperty CompaniesProperty = DependencyProperty.Register("Companies", typeof(IViewableItem), typeof(FullHierarchyWindow), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(CompaniesPropertyChanged)));

		public IViewableItem Companies
		{
			get { return (IViewableItem)GetValue(CompaniesProperty); }
			set { SetValue(CompaniesProperty, value); }
		}

		private static void CompaniesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

		}
		#endregion


		public FullHierarchyWindow()
		{
			InitializeComponent();
		}

		private void ViewableItemFilter(object sender, FilterEventArgs e)
		{
			IViewableItem vItem = e.Item as IViewableItem;
			if (vItem != null)
			{
				// The text box is read again on every filter pass, so a changed filter takes
				// effect only when the view is refreshed.
				e.Accepted = vItem.IncludeInSimpleFilter(this.txtSimpleFilter.Text, true);
			}
			else
			{
				e.Accepted = true;
			}
		}
	}
}
