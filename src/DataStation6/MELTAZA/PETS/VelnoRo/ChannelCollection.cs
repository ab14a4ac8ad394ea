/*
 * Keeps Channel objects in a typed CollectionBase list and raises ItemInserted after each
 * insertion, so an owner can configure channels as they are added.
 */
using System;
using System.Collections;


namespace MELTAZA.PETS.VelnoRo
{
	public delegate void Del_CC_ItemInsertion(Channel channel);

	public class ChannelCollection : CollectionBase
	{
		public event Del_CC_ItemInsertion ItemInserted;

		public void Add(Channel Channel)
		{
			List.Add(Channel);
		}

		public bool Contains(Channel Channel)
		{
			return List.Contains(Channel);
		}

		public void Remove(Channel Channel)
		{
			List.Remove(Channel);
		} 

		public Channel this[int index]
		{
			get
			{
				return (Channel) List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// CollectionBase routes Add and Insert here but not the indexer setter, so replacing an
		/// item by index raises no event.
		/// </summary>
		protected override void OnInsertComplete(int index,object value)
		{
			base.OnInsertComplete(index,value);
			if (ItemInserted != null)
			{
				ItemInserted((Channel) value);
			}
		}
	}
}
