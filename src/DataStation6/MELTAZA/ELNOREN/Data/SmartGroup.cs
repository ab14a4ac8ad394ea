/*
 * Holds a name, a display name, a Patients list assigned from outside and a Checkers list that
 * starts empty.
 */
using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data.Common;
using MELTAZA.ELNOREN.Data.Models;

namespace MELTAZA.ELNOREN.Data
{
    public class SmartGroup : ISmartGroup
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public IList<IInformationItemFillable> Patients { get; set; }
        public IList<ISmartGroupContentChecker> Checkers { get; set; }

        /// <summary>
        /// Only Checkers is created here; Patients stays null until assigned, which RemoveSubItem
        /// tolerates.
        /// </summary>
        public SmartGroup()
        {
            Checkers = new List<ISmartGroupContentChecker>();
        }

        /// <summary>
        /// Null checkers are ignored; the same checker can be added more than once.
        /// </summary>
        public void AddChecker(ISmartGroupContentChecker smartGroupContentChecker)
        {
            if (smartGroupContentChecker != null)
            {
                Checkers.Add(smartGroupContentChecker);
            }
        }

        /// <summary>
        /// Does nothing when Patients is unset or item is null; otherwise IList.Remove drops the
        /// first equal entry, if there is one.
        /// </summary>
        public void RemoveSubItem(IInformationItemFillable item)
        {
            if (Patients != null && item != null)
            {
                Patients.Remove(item);
            }
        }
    }
}
