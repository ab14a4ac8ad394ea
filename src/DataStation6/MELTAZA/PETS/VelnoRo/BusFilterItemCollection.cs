/*
 * Holds BusFilterItem objects in a typed CollectionBase list. Add silently skips null, while the
 * indexer setter stores whatever it is given.
 */
using System;
using System.Collections;

namespace MELTAZA.PETS.VelnoRo
{
	public class BusFilterItemCollection : CollectionBase
	{

		public void Add(BusFilterItem item)
		{
			if (item == null)
				return;
			List.Add(item);
		}

		public bool Contains(BusFilterItem item)
		{
			return List.Contains(item);
		}

		public void Remove(BusFilterItem item)
		{
			List.Remove(item);
		} 

		public BusFilterItem this[int index]
		{
			get
			{
				return (BusFilterItem) List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
