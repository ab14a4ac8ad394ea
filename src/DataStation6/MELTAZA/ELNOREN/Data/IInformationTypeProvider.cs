using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Interface implemented by object that provide information item types
    /// </summary>
    public interface IInformationTypeProvider
    {
        /// <summary>
        /// Find all info item types
        /// </summary>
        IEnumerable<IInformationItemType> AllInformationItemTypes { get; }

        /// <summary>
        /// Pull out one info item type
        /// </summary>
        /// <param name="name">Name of the item to pull out</param>
        /// <returns>IInformationItemType</returns>
        IInformationItemType GetInformationItemType(string name);

        /// <summary>
        /// Pull out one info item type
        /// </summary>
        /// <param name="guid">Guid of the item to pull out</param>
        /// <returns>IInformationItemType</returns>
        IInformationItemType GetInformationItemType(Guid guid);

        /// <summary>
        /// Add an information item type to the store - if it doesn't already exist
        /// </summary>
        /// <param name="itemType"></param>
        void AddInformationItemType(IInformationItemType itemType);

        /// <summary>
        /// Add an information item type that is not yet saved to the persistent store. If the itemtype
        /// exitsts already, it will be updated with the new GUID and new name.
        /// </summary>
        /// <param name="itemTypeGUID"></param>
        /// <param name="itemTypeName"></param>
        /// <returns></returns>
        IInformationItemType AddInformationItemType(Guid itemTypeGUID, String itemTypeName);

        /// <summary>
        /// Add an information item type that is not yet saved to the persistent store, overriding unchanged existing info item
        /// types
        /// </summary>
        /// <param name="itemTypeGUID"></param>
        /// <param name="itemTypeName"></param>
        /// <param name="forceReplacement">Set to true to force the replacement of any existing item type that has not been changed with
        /// the new GUID and name</param>
        /// <returns></returns>
        IInformationItemType AddInformationItemType(Guid itemTypeGUID, String itemTypeName, bool forceReplacement);
    }
}
