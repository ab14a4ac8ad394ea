/*
 * Wraps a smart group or a plain group as a selectable list item. Each wrapper reads its display
 * text and Guid from the wrapped object every time they are asked for. It keeps an IsSelected flag
 * as a WPF dependency property, so bindings can set and watch it.
 */
using MELTAZA.ELNOREN.Data;
using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Data
{
	public class SmartGroupSelectionWrapper : DependencyObject, ISelectionWrapper
	{
		public SmartGroupSelectionWrapper(ISmartGroup smartGroup)
		{
			this.SmartGroup = smartGroup;
		}

		public ISmartGroup SmartGroup { get; set; }

		public string DisplayText
		{
			get 
			{
				// Nothing is cached, so changes to the wrapped smart group show up here at once; a
				// null SmartGroup makes this getter and Guid throw NullReferenceException.
				return SmartGroup.DisplayName;
			}
		}

		public Guid Guid
		{
			get 
			{
				return SmartGroup.Guid;
			}
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		// Using a DependencyProperty as the backing store for IsSelected.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(SmartGroupSelectionWrapper));
	}


	public class GroupSelectionWrapper : DependencyObject, ISelectionWrapper
	{
		public GroupSelectionWrapper(IGroup group)
		{
			this.Group = group;
		}

		public IGroup Group { get; set; }

		public string DisplayText
		{
			get 
			{
				// The cast throws InvalidCastException if the group does not implement
				// IInformationItemFillable; the text shown is the group's ID rather than a display
				// name.
				return ((IInformationItemFillable)Group).ID;
			}
		}

		public Guid Guid
		{
			get
			{
				return ((IInformationItemFillable)Group).Guid;
			}
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		// Using a DependencyProperty as the backing store for IsSelected.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(GroupSelectionWrapper));
	}
}
