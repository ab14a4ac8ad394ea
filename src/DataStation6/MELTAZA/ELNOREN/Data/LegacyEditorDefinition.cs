/*
 * Describes one legacy editor by name, version, location and class, plus alternative names that
 * ContentDefinitionToLegacyJobOwnersMapping.MatchesLegacyEditors accepts as a name match in either
 * direction, while still requiring equal versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    public class LegacyEditorDefinition
    {
        public LegacyEditorDefinition()
        {
            this.EquivalentEditorNames = new List<string>();
        }

        public LegacyEditorDefinition(string editorName, string editorVersion)
        {
            this.EditorName = editorName;
            this.EditorVersion = editorVersion;
            this.EquivalentEditorNames = new List<string>();
        }

        public LegacyEditorDefinition(string editorName, string editorVersion, string equivalentEditorNames)
        {
            this.EditorName = editorName;
            this.EditorVersion = editorVersion;
            this.EquivalentEditorNames = new List<string>();
            // The list must exist before this assignment, since the EquivalentEditorNamesStr
            // setter calls Clear on it.
            this.EquivalentEditorNamesStr = equivalentEditorNames;
        }

        public string EditorName { get; set; }
        public string EditorDirectory { get; set; }
        public string EditorVersion { get; set; }
        public string EditorDLLName { get; set; }
        public string EditorClassName { get; set; }

        /// <summary>
        /// Formats as name and version joined by a colon, e.g. "Ed:1.0".
        /// </summary>
        public override string ToString()
        {
            return EditorName + ":" + EditorVersion;
        }

        public List<string> EquivalentEditorNames { get; set; }

        public String EquivalentEditorNamesStr
        {
            get { return string.Join(";", EquivalentEditorNames.ToArray()); }
            // Replaces rather than appends: null or empty leaves the list empty, and "X;;Y;"
            // yields [X, Y], read back as "X;Y".
            set { EquivalentEditorNames.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    EquivalentEditorNames.AddRange(value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
        }
        
    }
}
