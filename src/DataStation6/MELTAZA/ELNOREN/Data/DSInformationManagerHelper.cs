/*
 * Creates note items under existing information items and refuses to do so when the owning job is
 * closed and the user lacks permission. AddNote looks up the target by Guid and calls
 * CheckNoteCanBeModified, which finds the job (the target itself or its nearest Job ancestor),
 * reads IsClosed from the job's Status child and, if closed, asks the manager's Authoriser. A
 * refusal is logged and raised as CannotModifyNoteException rather than returned as false, so
 * AddNote's callers must be ready for that exception.
 */
using System;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    public class CannotModifyNoteException : Exception
    {
        /// <summary>
        /// Tells the catcher the refusal came from the job being closed; CheckNoteCanBeModified
        /// always passes true.
        /// </summary>
        public bool JobIsClosed { get; set; }
        public CannotModifyNoteException(bool jobIsClosed)
        {
            this.JobIsClosed = jobIsClosed;
        }
    } // CannotModifyNoteException

    public static class DSInformationManagerHelper
    {
        public static IInformationItem AddNote(Guid itemToAddNoteTo, IInformationManager informationManager)
        {
            IInformationItem returnItem = null;
            // An empty Guid skips all work and the method returns null.
            if (itemToAddNoteTo != Guid.Empty)
            {
                IInformationItem existingTargetItem = informationManager.GetItem(itemToAddNoteTo);
                // A Guid that matches no item also yields null; the check may throw instead of
                // returning.
                if (existingTargetItem != null && CheckNoteCanBeModified(informationManager, existingTargetItem))
                {
                    returnItem = informationManager.CreateNewItem("Note For " + itemToAddNoteTo.ToString(), "Note");
                    ((IPropertiesCollection)returnItem).SetValue("InitialCreationDate", (object)DateTime.Now);
                    // The note is attached under the target first, and only then given its own
                    // Metadata child.
                    informationManager.AddItem(existingTargetItem, returnItem);
                    informationManager.AddItem(returnItem, "Metadata", "Metadata");
                } // if (existingTargetItem != null)
            } // if (itemToAddNote != Guid.Empty)

            return returnItem;
        } // AddNote()

        public static bool CheckNoteCanBeModified(IInformationManager informationManager, IInformationItem targetItem)
        {
            bool itemCanBeModified = true;
            IInformationItem jobItem = null;
            if (targetItem.ItemTypeName == "Job")
            {
                jobItem = targetItem;
            }
            else
            {
                // If no Job ancestor exists, jobItem stays null and the item counts as modifiable.
                jobItem = targetItem.FindAncestorOfType("Job");
            } // if (targetItem is job)

            if (jobItem != null)
            {
                bool jobIsClosed = false;
                IInformationItem statusItem = ((IInformationItemContainer)jobItem).GetItem("Status", "Status", false);
                // A job with no Status child is treated as open.
                if (statusItem != null)
                {
                    jobIsClosed = ((IPropertiesCollection)statusItem).GetValueAsBool("IsClosed", false);
                }

                // With no Authoriser set, closed jobs are not protected and modification is
                // allowed.
                if (jobIsClosed && informationManager.Authoriser != null)
                {
                    if (!informationManager.Authoriser.IsAuthorisedTo("AllowModifyClosedJobs_All"))
                    {
                        itemCanBeModified = false;
                        OBLogger.WriteOBLog("Cannot modify note for closed job", "Job is closed, and user does not have ModifyNoteForClosedJob permission");
                        throw new CannotModifyNoteException(true);
                    } // if (jobIsClosed)
                } // if (informationManager.Authoriser != null)
            } // if (jobItem != null)

            // Every path that reaches here returns true; a refusal only surfaces through the
            // exception.
            return itemCanBeModified;
        } // CheckNoteCanBeModified()

    } // DSInformationManagerHelper
}
