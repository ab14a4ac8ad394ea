using System;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// Event arguments for data layer events e.g. item loaded, item saved etc.
    /// </summary>
    public class DataLayerEventArgs : EventArgs
    {
        #region local variables

        private Data.IInformationItem infoItem;
        /// <summary>
        /// Only the two-argument constructor sets this; the other constructors leave it at its
        /// default of false.
        /// </summary>
        private Boolean saveSubItems;
        #endregion

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataLayerEventArgs()
        {
            // Explicit null keeps an argument built with no item distinct from one carrying an
            // item.
            this.infoItem = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informationItem"></param>
        public DataLayerEventArgs(Data.IInformationItem informationItem) : this()
        {
            // Chains to the default constructor first, so the null set there is overwritten here.
            this.infoItem = informationItem;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informationItem"></param>
        /// <param name="saveSubItems"></param>
        public DataLayerEventArgs(Data.IInformationItem informationItem, Boolean saveSubItems)
        {
            // This constructor does not chain to the default one, so both fields are assigned
            // directly.
            this.infoItem = informationItem;
            this.saveSubItems = saveSubItems;
        }

        #endregion

        #region properties

        /// <summary>
        /// Information item affected by the event
        /// </summary>
        public Data.IInformationItem InfoItem
        {
            get { return infoItem; }
            set { this.infoItem = value; }
        }

        /// <summary>
        /// Whether the sub items of the information item are saved too
        /// </summary>
        public Boolean SaveSubItems
        {
            get { return saveSubItems; }
            set { saveSubItems = value; }
        }
        #endregion

    }
}
