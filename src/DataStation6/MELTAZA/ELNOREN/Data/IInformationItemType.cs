using System;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Describes an information item type, used for all persisted objects that can added to the hierarchy
    /// </summary>
    public interface IInformationItemType : IPropertiesCollection, IAccessTrackable, IDirtiable
    {
        /// <summary>
        /// Guid identifying the information item type
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Name describing the information item type
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// Stored timestamp of the information item type in the database 
        /// if generated from the database. This value will not change with application properties being changed - 
        /// if that feature is implemented.
        /// </summary>
        byte[] TimeStamp { get; set; }

 
        /// <summary>
        /// This stores our definition of the 'simple display' name, that non-technical users
        /// should see when looking at information items of this type.
        /// </summary>
        String SimpleDisplayNamePattern { get; set; }

        /// <summary>
        /// This stores the different properties that should be substituted into the simple
        /// display name pattern to get a user-friendly name for this item. Each property is separated
        /// by a | character.
        /// </summary>
        String[] SimpleDisplayNameParams { get; set; }

        /// <summary>
        /// This stores our definition of the 'simple display' name, that non-technical users
        /// should see when looking at information items of this type.
        /// </summary>
        String SimpleDisplayNamePatternWhenAssociatedWithUser { get; set; }

        /// <summary>
        /// This stores the different properties that should be substituted into the simple
        /// display name pattern to get a user-friendly name for this item. Each property is separated
        /// by a | character.
        /// </summary>
        String[] SimpleDisplayNameParamsWhenAssociatedWithUser { get; set; }

        /// <summary>
        /// This stores how a search filter should be constructed for information items
        /// of this type
        /// </summary>
        String SimpleFilterPattern { get; set; }


        /// <summary>
        /// This stores the different search filter pattern params that should be substituted into the simple search
        /// filter for this item type.
        /// This should be left as null to indicate that the SimpleDisplayNameParams should be used instead. Each property is 
        /// separated by a |
        /// </summary>
        String[] SimpleFilterParams { get; set; }

        /// <summary>
        /// This stores how the item should be displayed when it is associated with the current user. This could just be a user-defined
        /// property for the type.
        /// </summary>
        String SimpleFilterPatternWhenAssociatedWithUser { get; set; }


        /// <summary>
        /// This stores the different properties that should be substituted into the simple
        /// filter name pattern to get a user-friendly name for this item when associated with the current user. 
        /// Each property is separated by a | character.
        /// </summary>
        String[] SimpleFilterParamsWhenAssociatedWithUser { get; set; }

        /// <summary>
        /// Convenience method to configure properties for simple display string.
        /// </summary>
        /// <param name="simpleDisplayNamePattern">A pattern using string.Format syntax to expose the 
        /// parameters that contain information to be used in the item's display name. The syntax used is
        /// i.e. {0}, {1}, {2} ... etc.</param>
        /// <param name="propertyNames">A string where the property names should be separated with a | character. These properties
        /// will be substituted into the simpleDisplayNamePattern -e.g. SetPropertyList("{0}, {1}"...) will have {0} replaced by property[0] and {1} by property[1]</param>
        void SetSimpleDisplayNamePattern(String simpleDisplayNamePattern, String propertyNames);

        /// <summary>
        /// Convenience method to configure properties for simple display string.
        /// </summary>
        /// <param name="simpleDisplayNamePattern">A pattern using string.Format syntax to expose the 
        /// parameters that contain information to be used in the item's display name. The syntax used is
        /// i.e. {0}, {1}, {2} ... etc.</param>
        /// <param name="propertyNames">A string where the property names should be separated with a | character. These properties
        /// will be substituted into the simpleDisplayNamePattern -e.g. SetPropertyList("{0}, {1}"...) will have {0} replaced by property[0] and {1} by property[1]</param>
        void SetSimpleDisplayNamePatternWhenAssociatedWithCurrentUser(String simpleDisplayNamePattern, String propertyNames);

        /// <summary>
        /// Convenience method to configure properties for simple display string.
        /// </summary>
        /// <param name="simpleDisplayNamePattern">A pattern using string.Format syntax to expose the 
        /// parameters that contain information to be used in the item's display name. The syntax used is
        /// i.e. {0}, {1}, {2} ... etc.</param>
        /// <param name="propertyNames">A string where the property names should be separated with a | character. These properties
        /// will be substituted into the simpleDisplayNamePattern -e.g. SetPropertyList("{0}, {1}"...) will have {0} replaced by property[0] and {1} by property[1]</param>
        void SetSimpleFilterPattern(String simpleFilterPattern, String propertyNames);

        /// <summary>
        /// Convenience method to configure properties for simple display string.
        /// </summary>
        /// <param name="simpleDisplayNamePattern">A pattern using string.Format syntax to expose the 
        /// parameters that contain information to be used in the item's display name. The syntax used is
        /// i.e. {0}, {1}, {2} ... etc.</param>
        /// <param name="propertyNames">A string where the property names should be separated with a | character. These properties
        /// will be substituted into the simpleDisplayNamePattern -e.g. SetPropertyList("{0}, {1}"...) will have {0} replaced by property[0] and {1} by property[1]</param>
        void SetSimpleFilterPatternWhenAssociatedWithUser(String simpleFilterPattern, String propertyNames);

    }
}
