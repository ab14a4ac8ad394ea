using System.Collections;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// One line of the order a legacy editor hands over: quantity, article name and description.
	/// </summary>
	public interface IOrderLine
	{
		int Quantity { get; }
		string ArticleName { get; }
		string ArticleDescription { get; }
	}

	/// <summary>
	/// The order lines a legacy editor hands over, in the order they were added.
	/// </summary>
	public interface IOrderLineCollection : IEnumerable
	{
		IOrderLine this[int index] { get; }
		int Count { get; }
		IOrderLine AddLine(IOrderLine orderLine);
		IOrderLine AddLine(int quantity, string articleName, string articleDescription);
	}

	public class OrderLine : IOrderLine
	{
		public OrderLine(int quantity, string articleName, string articleDescription)
		{
			this.Quantity = quantity;
			this.ArticleName = articleName;
			this.ArticleDescription = articleDescription;
		}

		public int Quantity { get; private set; }
		public string ArticleName { get; private set; }
		public string ArticleDescription { get; private set; }
	}
}
