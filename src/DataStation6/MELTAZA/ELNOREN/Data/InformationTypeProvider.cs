/*
 * Keeps information item types in a map keyed by Guid. Lookup by name scans all types and ignores
 * case, while lookup by Guid goes straight to the map. Adding a type by Guid and name keeps an
 * existing type with that Guid unless replacement is forced; adding a type object always
 * overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The registry of information item types, looked up by name (case-insensitive) or Guid.
    /// </summary>
    public class InformationTypeProvider : IInformationTypeProvider
    {
        /// <summary>
        /// Keyed by Guid only, so two types may share a name.
        /// </summary>
        private readonly Dictionary<Guid, IInformationItemType> types = new Dictionary<Guid, IInformationItemType>();

        public IEnumerable<IInformationItemType> AllInformationItemTypes
        {
            get { return types.Values; }
        }

        public IInformationItemType GetInformationItemType(string name)
        {
            // Returns the first type whose name matches, ignoring case. If several match, which
            // one comes first depends on the dictionary's enumeration order.
            return types.Values.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public IInformationItemType GetInformationItemType(Guid guid)
        {
            IInformationItemType type;
            // Leaves the result null when no type has the Guid.
            types.TryGetValue(guid, out type);
            return type;
        }

        public void AddInformationItemType(IInformationItemType itemType)
        {
            // Silently replaces any type already registered under the same Guid.
            types[itemType.Guid] = itemType;
        }

        public IInformationItemType AddInformationItemType(Guid itemTypeGUID, string itemTypeName)
        {
            return AddInformationItemType(itemTypeGUID, itemTypeName, false);
        }

        public IInformationItemType AddInformationItemType(Guid itemTypeGUID, string itemTypeName, bool forceReplacement)
        {
            var existing = GetInformationItemType(itemTypeGUID);
            // For example, adding Guid G as "Job" and then G as "Task" returns the existing "Job"
            // type unless forceReplacement is true.
            if (existing != null && !forceReplacement)
                return existing;
            var itemType = new InformationItemType(itemTypeGUID, itemTypeName);
            AddInformationItemType(itemType);
            return itemType;
        }
    }
}
