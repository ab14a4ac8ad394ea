using MELTAZA.ELNOREN.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Eventargs for an event, that signals a save request.
    /// </summary>
    public class RequestSaveItemsEventArgs : EventArgs
    {
        /// <summary>
        /// Successful and ErrorMessageAlreadyShown are the only values a handler writes back; both
        /// start false.
        /// </summary>
        private bool successful;
        private bool errorMessageAlreadyShown;

        /// <summary>
        /// Kept by reference, not copied, so the handler saves exactly the list the caller still
        /// holds.
        /// </summary>
        private IList<IInformationItem> itemsToSave;
        private bool saveSubItems;

        /// <summary>
        /// Fixed at construction; only the modification-date flag may be changed afterwards,
        /// through its setter.
        /// </summary>
        private bool suppressvalidityCheck;

        /// <summary>
        /// Not a constructor parameter, so it stays false unless set on the instance before raising
        /// the event.
        /// </summary>
        private bool suppressModificationDateChanges;

        /// <summary>
        /// Getter and setter for successful property
        /// </summary>
        public bool Successful
        {
            set { this.successful = value; }
            get { return this.successful; }
        }

        /// <summary>
        /// Getter and setter for errorMessageAlreadyShown property
        /// </summary>
        public bool ErrorMessageAlreadyShown
        {
            set { this.errorMessageAlreadyShown = value; }
            get { return this.errorMessageAlreadyShown; }
        }

        /// <summary>
        /// Getter for itemsToSave
        /// </summary>
        public IList<IInformationItem> ItemsToSave
        {
            get { return this.itemsToSave; }
        }

        /// <summary>
        /// Getter for saveSubItems property
        /// </summary>
        public bool SaveSubItems
        {
            get { return this.saveSubItems; }
        }

        /// <summary>
        /// Getter for suppressvalidityChek property
        /// </summary>
        public bool SuppressvalidityCheck
        {
            get { return this.suppressvalidityCheck; }
        }

        /// <summary>
        /// Getter and setter for suppressModificationDateChanges property
        /// </summary>
        public bool SuppressModificationDateChanges
        {
            get { return this.suppressModificationDateChanges; }
            set { this.suppressModificationDateChanges = value; }
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="itemsToSave"></param>
        /// <param name="saveSubItems"></param>
        /// <param name="suppressValidityCheck"></param>
        public RequestSaveItemsEventArgs(IList<IInformationItem> itemsToSave,
                                        Boolean saveSubItems, bool suppressValidityCheck)
        {
            // None of the arguments is validated; a null list reaches handlers as null.
            this.itemsToSave = itemsToSave;
            this.saveSubItems = saveSubItems;
            this.suppressvalidityCheck = suppressValidityCheck;
        }
    }
}
