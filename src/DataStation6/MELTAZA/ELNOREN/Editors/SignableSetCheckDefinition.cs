/*
 * Plain settable data holder pairing an information item with a set name, a child-item save flag
 * and a content definition ID, without validation.
 */
using MELTAZA.ELNOREN.Data;
using System.Windows;

namespace MELTAZA.ELNOREN.Editors {
    public class SignableSetCheckDefinition {
        public IInformationItem InformationItem { get; set; }
        public string SetName { get; set; }
        public bool SaveChildItems { get; set; }
        public string ContentDefinitionItemID { get; set; }
    }
}
