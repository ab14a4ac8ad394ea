using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// One rule matching a stored content definition to a legacy job type and the editors that can
    /// open it.
    /// </summary>
    public class ContentDefinitionToLegacyJobOwnersMapping
    {
        //Mappings to a Content Definition...key is ContentDefinitionID, AppName, ContentDefinitionType

        // If a (contentDefinitionID, type) not found in the ContentDefinition Content Definition table,
        // look here
        public string ContentDefinitionID { get; set; }
        public string ContentDefinitionType { get; set; }
        public string ContentDefinitionIndication { get; set; }
        public IList<string> ContentDefinitionDeviceParameters { get; set; }
        public string ContentDefinitionAppVersion { get; set; }
        public string ContentDefinitionAppName { get; set; }
        public string LegacyJobType { get; set; }

        // If the ContentDefinitionEditor definitions for the Content Definition don't exist in the Legacy editor table,
        // check to see if we can create the legacy record based off a Content Definition. There may be cases where
        // we don't want to do this, such as Clarity 3.6a.
        public Boolean CanFindEditorsFromContentDefinitions { get; set; }


        public Boolean AllowLoadingThisVersion { get; set; }

        //If there is no way to identify a joborder using the above meta data, we need to use defaults...
        public Boolean B1Default { get; set; }

        //If we have the EditorInformation from the newer data and want to use that in our mappings...
        public IList<LegacyEditorDefinition> LegacyEditorDefinitions { get; set; }

        /// <summary>
        /// Lists start empty rather than null, so the Add methods and MatchesLegacyEditors can use
        /// them straight away; both loading flags default to true.
        /// </summary>
        public ContentDefinitionToLegacyJobOwnersMapping()
        {
            this.LegacyEditorDefinitions = new List<LegacyEditorDefinition>();
            this.ContentDefinitionDeviceParameters = new List<string>();
            this.CanFindEditorsFromContentDefinitions = true;
            this.AllowLoadingThisVersion = true;
            
        }

        public void AddLegacyEditorDefinition(LegacyEditorDefinition legacyEditorDefinition)
        {
            LegacyEditorDefinitions.Add(legacyEditorDefinition);
        }

        public void AddContentDefinitionDeviceParameter(string deviceParameter)
        {
            ContentDefinitionDeviceParameters.Add(deviceParameter);
        }
        /// <summary>
        /// Counts must be equal, and every mapped editor needs a comparison editor with the same
        /// version whose name matches directly or through either side's equivalent names. One
        /// comparison editor may satisfy several mapped editors, so with duplicates this is not a
        /// strict one-to-one pairing.
        /// </summary>
        public Boolean MatchesLegacyEditors(IList<LegacyEditorDefinition> comparisonEditorDefinitions)
        {
            // Two empty lists pass this check and skip the loop, so they count as a match; a null
            // list throws here.
            if (comparisonEditorDefinitions.Count != this.LegacyEditorDefinitions.Count)
                return false;

            foreach (var legacyEditorDefinition in this.LegacyEditorDefinitions)
            {
                // Current approach is to look for an editor name and version match of the Compariston editor definition
                // OR any of the defined comparison editor's equivalent editor names against the editor name and version of the
                // ContentDefinitionMapped editors.
                var foundMatch = (from x in comparisonEditorDefinitions
                                  where (x.EditorName == legacyEditorDefinition.EditorName
                                    || x.EquivalentEditorNames.Contains(legacyEditorDefinition.EditorName)
                                    || legacyEditorDefinition.EquivalentEditorNames.Contains(x.EditorName))
                                        && x.EditorVersion == legacyEditorDefinition.EditorVersion
                                  select x).FirstOrDefault();

                // No match found against ANY editor in the comparison...
                if (foundMatch == null)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
