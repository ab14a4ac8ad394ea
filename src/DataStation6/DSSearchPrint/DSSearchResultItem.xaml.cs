/*
 * Builds one result row as a grid of ten columns, each holding a wrapping text block with a 2-unit
 * margin. The constructor adds the auto-width columns first and then the blocks, placing block i
 * in column i. Callers reach a block through the indexer, resize columns with SetColumnWidth or
 * recolor the row through GridBackground.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DSSearchPrint
{
	public partial class DSSearchResultItem : UserControl
	{
		private const int columnCount = 10;

		private TextBlock[] textBlocks = new TextBlock[columnCount];

		public DSSearchResultItem()
		{
			InitializeComponent();
			AddColumns();
			AddTextBoxes();
		}

		private void AddColumns()
		{
			for (int i = 0; i < columnCount; i++)
			{
				ColumnDefinition columnDefinition = new ColumnDefinition();
				columnDefinition.Width = new GridLength(1, GridUnitType.Auto);
				grdLayout.ColumnDefinitions.Add(columnDefinition);
			}
		}
		
		private void AddTextBoxes()
		{
			for (int i = 0; i < textBlocks.Length; i++)
			{
				TextBlock tb = new TextBlock();
				tb.TextWrapping = TextWrapping.Wrap;
				tb.Margin = new Thickness(2, 2, 2, 2);
				Grid.SetColumn(tb, i);
				grdLayout.Children.Add(tb);

				textBlocks[i] = tb;
			}
		}

		public Brush GridBackground
		{
			get
			{
				return grdLayout.Background;
			}
			set
			{
				grdLayout.Background = value;
			}
		}

		public void SetColumnWidth(int index, double value, GridUnitType grdUnitType)
		{
			// Indexes at or past the column count are ignored rather than throwing.
			if (index < grdLayout.ColumnDefinitions.Count)
			{
				grdLayout.ColumnDefinitions[index].Width = new GridLength(value, grdUnitType);
			}
		}

		public TextBlock this[int i]
		{
			get
			{
				if (i < (textBlocks.Length))
				{
					// Reading a cell switches its column from Auto to 1*. For example, reading
					// row[3] lets column 3 share the leftover width, while unread columns stay as
					// wide as their content.
					grdLayout.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Star);
					return textBlocks[i];
				}
				
				// Indexes past the ten blocks give null.
				return null;
			}
		}
	}
}
