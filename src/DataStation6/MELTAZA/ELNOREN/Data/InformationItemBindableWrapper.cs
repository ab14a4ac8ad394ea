/*
 * Wraps an information item for data binding. It exposes the item's signable sets through a
 * CollectionViewSource that can be filtered by set ID, along with the currently active set.
 * Changing SignableSetFilter updates the view and raises change notifications for both the filter
 * and the active set. With an empty filter the active set is the first active one; otherwise the
 * item supplies the active set with that name.
 */
using System.ComponentModel;
using System.Windows.Data;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    public class InformationItemBindableWrapper : PropertiesCollectionBindableWrapper, IInformationItemBindableWrapper
    {
        private CollectionViewSource signableSetsView;
        private bool filterEventAdded;
        private bool refreshing;
        private string signableSetFilter = "";

        public InformationItemBindableWrapper(IInformationItem informationItem)
            : base(informationItem)
        {
            InformationItem = informationItem;
            signableSetsView = new CollectionViewSource();
            // Properties are populated before SignableSets is used as the view's source.
            InformationItem.EnsurePropertiesArePopulated();
            signableSetsView.Source = InformationItem.SignableSets;
        }

        public IInformationItem InformationItem { get; set; }

        public ICollectionView SignableSets
        {
            get { return signableSetsView.View; }
        }

        public ISignableSet CurrentlyActiveSignableSet
        {
            get
            {
                // An empty filter means no filtering, so the first set marked active is returned.
                if (SignableSetFilter == "")
                {
                    InformationItem.EnsurePropertiesArePopulated();
                    return InformationItem.SignableSets.FirstOrDefault(x => x.IsActive);
                }
                else
                {
                    return InformationItem.GetActiveSetWithName(SignableSetFilter);
                }
            }
            set
            {
                // A change notification is raised only when the item reports that the version
                // change took effect.
                if (InformationItem.ChangeCurrentSetVersion(value))
                {
                    OnPropertyChanged("CurrentlyActiveSignableSet");
                }
            }
        }

        public string SignableSetFilter
        {
            get { return signableSetFilter; }
            set
            {
                if (signableSetFilter != value)
                {
                    signableSetFilter = value;
                    // On the first change, the current item is moved using the new filter value,
                    // and then the handler is attached, which applies the filter. Later changes
                    // only need Refresh to filter again.
                    if (!filterEventAdded)
                    {
                        filterEventAdded = true;
                        signableSetsView.View.MoveCurrentTo(CurrentlyActiveSignableSet);
                        signableSetsView.Filter += signableSetsView_Filter;
                    }
                    else
                    {
                        signableSetsView.View.Refresh();
                    }
                    OnPropertyChanged("SignableSetFilter");
                    OnPropertyChanged("CurrentlyActiveSignableSet");
                }
            }
        }

        private void signableSetsView_Filter(object sender, FilterEventArgs e)
        {
            ISignableSet set = e.Item as ISignableSet;
            // A null or empty filter accepts every item. Otherwise an item needs a matching ID and
            // must not be deleted, so with filter "X" a deleted set with ID "X" is rejected.
            if (string.IsNullOrEmpty(SignableSetFilter))
            {
                e.Accepted = true;
            }
            else if (set !=null && set.ID == SignableSetFilter && !set.IsDeleted)
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Predicate form of the ID match: true only for an ISignableSet whose ID equals the
        /// filter, without checking IsDeleted.
        /// </summary>
        private bool FilterView(object obj)
        {
            ISignableSet set = obj as ISignableSet;
            if (set !=null && set.ID == SignableSetFilter)
            {
                return true;
            }
            return false;
        }
    }
}
