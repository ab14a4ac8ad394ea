using System.Windows.Input;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// class to hold available plugin action commands
    /// </summary>
    public class NoteResourceCommands
    {
        /// <summary>
        /// command to save an attachment locally
        /// </summary>
        public static RoutedUICommand SaveLocalCommand = new RoutedUICommand("Save Local", "SaveLocalCommand", typeof(NoteResourceCommands));

        /// <summary>
        /// command to open an attachment locally
        /// </summary>
        public static RoutedUICommand OpenLocalCommand = new RoutedUICommand("Open Local", "OpenLocalCommand", typeof(NoteResourceCommands));

        /// <summary>
        /// command to delete an attachment
        /// </summary>
        public static RoutedUICommand DeleteAttachmentCommand = new RoutedUICommand("Delete Attachment", "DeleteAttachmentCommand", typeof(NoteResourceCommands));
    }
}
