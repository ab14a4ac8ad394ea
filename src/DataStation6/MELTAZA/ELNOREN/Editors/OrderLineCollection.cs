/*
 * Keeps order lines in an untyped list in the order they were added, with indexed reading, a count
 * and enumeration. Lines are added either as given or built from a quantity, name and description.
 */
using System.Collections;

namespace MELTAZA.ELNOREN.Editors
{
	public class OrderLineCollection : IOrderLineCollection
	{
		ArrayList items;

		public OrderLineCollection()
		{
			this.items= new ArrayList();
		}

		public IOrderLine this[int index]
		{
			get
			{
				// An index outside 0 to Count minus one throws ArgumentOutOfRangeException.
				return (IOrderLine)this.items[index];
			}
		}

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
		public IOrderLine AddLine(IOrderLine orderLine)
		{
			this.items.Add(orderLine);
			return orderLine;
		}

		public IOrderLine AddLine(int quantity, string articleName, string articleDescription)
		{
			OrderLine orderLine= new OrderLine(quantity, articleName, articleDescription);
			// Goes through the other overload so both add paths append the same way.
			this.AddLine(orderLine);
			return orderLine;
		}

	}
}
