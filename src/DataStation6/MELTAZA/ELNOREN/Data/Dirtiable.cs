using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// ELNOREN Dirtiable Supports IDirtiable.
	/// Supports INotifyPropertyChanged.
	/// PropertyChanged used for Change Notification to UI.
	/// </summary>
	public class Dirtiable : IDirtiable, INotifyPropertyChanged 
	{
		//Member fields.
		private bool	isDeleted;
		private bool	isChanged;
		private bool	isAdded;

		/// <summary>
		/// Constructor (Added = true).
		/// No ChangeNotification
		/// </summary>
		public Dirtiable()
		{
			// A new object counts as added, so IsDirty is true until changes are accepted. The
			// field is set directly, so no event is raised from the constructor.
			isAdded = true;
		}

		#region "IDirtiable"

		/// <summary>
		/// PropertyChanged used to notify UI when IsChanged changes value.
		/// </summary>
		public bool IsChanged
		{
			get {return isChanged;}
				set 
				{ 
					// Events are raised only on a real change, so assigning the same value sends
					// no notification.
					if (isChanged != value)
					{
						isChanged = value;
						OnPropertyChanged("IsChanged");
						// IsDirty and IsLocallyDirty are derived from the three flags, so they are
						// announced whenever any flag changes.
						OnPropertyChanged("IsDirty");
						OnPropertyChanged("IsLocallyDirty");
					}
				}
		}
		/// <summary>
		/// PropertyChanged used to notify UI when IsAdded changes value.
		/// </summary>
		public bool IsAdded
		{
			get {return isAdded;}
			set 
			{ 
				if (isAdded != value)
				{
					isAdded = value;
					OnPropertyChanged("IsAdded");
					OnPropertyChanged("IsDirty");
					OnPropertyChanged("IsLocallyDirty");
				}
			}
		}
		/// <summary>
		/// PropertyChanged used to notify UI when IsDeleted changes value.
		/// </summary>
		public bool IsDeleted
		{
			get {return isDeleted;}
			set 
			{ 
				if (isDeleted != value)
				{
					isDeleted = value;
					OnPropertyChanged("IsDeleted");
					OnPropertyChanged("IsDirty");
					OnPropertyChanged("IsLocallyDirty");
				}
			}
		}
		/// <summary>
		/// PropertyChanged used to notify UI when IsDirty changes value.
		/// Note that IsDirty = IsLocallyDirty in this version.
		/// </summary>
		public virtual bool IsDirty
		{get {return IsLocallyDirty;}}

		/// <summary>
		/// PropertyChanged used to notify UI when IsLocallyDirty changes value.
		/// </summary>
		public virtual bool IsLocallyDirty
		{get {return ((IsChanged) || (IsAdded) || (IsDeleted));}}

		/// <summary>
		/// Accepts Changes.
		/// Resets IsChanged, IsAdded, and IsDeleted.
		/// </summary>
		public virtual void AcceptChanges()
		{
			AcceptLocalChanges();
		}
		/// <summary>
		/// Accepts Local Changes.
		/// Resets IsChanged, IsAdded, and IsDeleted.
		/// </summary>
		public virtual void AcceptLocalChanges()
		{
			// Going through the properties raises events only for flags that were set. For an
			// added item this sends IsAdded, IsDirty and IsLocallyDirty once each.
			IsChanged = false;
			IsAdded = false;
			IsDeleted = false;
		}
		/// <summary>
		/// Rejects Changes.
		/// Resets IsChanged, IsAdded, and IsDeleted.
		/// </summary>
		public virtual void RejectChanges()
		{
			RejectLocalChanges();
		}
		/// <summary>
		/// Rejects Local Changes.
		/// Resets IsChanged, IsAdded, and IsDeleted.
		/// </summary>
		public virtual void RejectLocalChanges()
		{
			// Going through the properties raises events only for flags that were set.
			IsChanged = false;
			IsAdded = false;
			IsDeleted = false;
		}
		#endregion

		#region "INotifyPropertyChange"

		/// <summary>
		/// Provides ChangeNotification.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Provides ChangeNotification.
		/// </summary>
		/// <param name="propertyName">Property Name</param>
		protected void OnPropertyChanged(string propertyName)
		{
			// Raise event if necessary
			if (PropertyChanged != null)
			{
				//raise the event passing property names and new values
				PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion		
	}
}
