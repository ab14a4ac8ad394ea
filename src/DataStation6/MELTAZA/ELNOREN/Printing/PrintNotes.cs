/*
 * Builds a notes print by turning each requested note into printable controls and handing them to
 * the print base for grouping and output. PrepareReport is the single entry point. It collects a
 * bold "Notes for:" line, then an optional filter line, then the controls from a NoteEditorPlugin
 * set up for each note in list order. Every note control is tagged with the ShortHeader sub-report
 * id before the whole list is grouped, added to the document and finished under the title "Notes".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Printing.Extensions;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Printing
{
    public class PrintNotes : OBPrintBase
    {
        /// <summary>
        /// Appended after "Notes for: " in the first line of the print; a null value leaves just
        /// that prefix.
        /// </summary>
        public string NotesTargetPath { get; set; }

        /// <summary>Gets and sets the the filters to be displayed at the top of each page of the print.</summary>
        public IEnumerable<string> Filters { get; set; }

        public PrintNotes()
            : base()
        {
        }

        public PrintNotes(Data.IInformationManager informationManager, IOBPrintReport printReport, IList<Guid> noteGuids)
            : base(informationManager, printReport)
        {
            // PrepareReport enumerates this list directly, so a print needs this constructor with
            // a non-null list.
            this.noteGuids = noteGuids;
        }
        private IList<Guid> noteGuids;
        
        public override void PrepareReport()
        {
            System.Collections.Generic.List<Data.IOBPrintableControl> ctrls = new List<Data.IOBPrintableControl>();
            // Notes path block
            FrameworkElement notesPathControl = GetNotesPathControl();
            if (notesPathControl != null)
            {
                Data.OBPrintableControl notesPathControlPrintable = new Data.OBPrintableControl();
                notesPathControlPrintable.Control = notesPathControl;
                ctrls.Add(notesPathControlPrintable);
            }

            // Filter information panel.
            Panel filterPanel = GetHeaderPanel();
            if (filterPanel != null)
            {
                Data.OBPrintableControl filterPanelPrintable = new Data.OBPrintableControl();
                filterPanelPrintable.Control = filterPanel;
                ctrls.Add(filterPanelPrintable);
            }

            // Notes blocks
            foreach (Guid noteGuid in noteGuids)
            {
                //get notes
                Data.IInformationItem note = InformationManager.GetItem(noteGuid);
                #region notes
                // A fresh editor plugin per note is driven through named actions: SetCurrentNote
                // points it at the note by guid, and SetTranslationHandler is sent only when the
                // base has translations.
                NoteEditorPlugin notePlugin = new NoteEditorPlugin();
                notePlugin.ID = "Editor for note: " + note.Guid;
                IDSPluginAction action = notePlugin.CreateAction("SetCurrentNote");
                action.SetActionDataValue("NoteGuid", note.Guid);
                notePlugin.PerformAction(action);
                if (Translations != null)
                {
                    action = notePlugin.CreateAction("SetTranslationHandler");
                    action.SetActionDataValue("TranslationHandler", Translations);
                    notePlugin.PerformAction(action);
                }
                #endregion
                // Get the printable controls for the section.
                var noteControls = LaunchPluginAndGetControls(notePlugin);
                // Controls from sections the user has deselected are dropped first, so only the
                // remaining ones get the ShortHeader id and reach the document.
                noteControls = RemoveControlsInDeselectedSections(noteControls);
                // Set the sub-report Id.
                foreach (var c in noteControls)
                {
                    c.HeaderID = "ShortHeader";
                }
                ctrls.AddRange(noteControls);
            }

            // Grouping waits until every block is collected, so the path line and filter line come
            // ahead of the first note's controls.
            IList<Data.OBPrintableGroup> printableGroups = GroupControls(ctrls);
            foreach (var group in printableGroups)
            {
                this.AddControlsToDocument(group);
            }
            // The print is signed with the current user's display name and the current time, so
            // InformationManager and its Authoriser user must be set by now.
            FinishReport(PrintReport, "Notes", null, InformationManager.Authoriser.User.UserDisplayName, DateTime.Now, printableGroups);
        }
        
        private TextBlock GetNotesPathControl()
        {
            return new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(5, 5, 1, 5),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Text = "Notes for: " + this.NotesTargetPath
            };
        }

        /// <summary>Generates a panel to display the print filters.</summary>
        /// <returns>Panel</returns>
        private Panel GetHeaderPanel()
        {
            // A null or empty filter list returns null and PrepareReport adds no panel; for
            // filters Open and Urgent the panel shows a bold "Filters:" label followed by "Open,
            // Urgent", wrapping when too long.
            if (Filters != null && Filters.Count() > 0)
            {
                // Filter block
                WrapPanel filterPanel = new WrapPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 5, 1, 5), };

                TextBlock tbx = new TextBlock();
                tbx.Text = "Filters:";
                tbx.FontWeight = FontWeights.Bold;
                tbx.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                tbx.Margin = new Thickness(0, 0, 5, 0);
                filterPanel.Children.Add(tbx);
                tbx = new TextBlock();
                tbx.Text = string.Join(", ", Filters);
                tbx.TextWrapping = System.Windows.TextWrapping.Wrap;
                tbx.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                filterPanel.Children.Add(tbx);

                return filterPanel;
            }
            return null;
        }
    }
}
