/*
 * Provides the about-box editor by overriding the base editor's name, title and populate hooks.
 * DisplayName reads AppName, so it shows the intended title only after BasePopulate has set
 * AppName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Editors;
using System.Reflection;

namespace MELTAZA.ELNOREN.Editors
{
    public partial class DSAbout : AboutEditor
    {
        public DSAbout()
        {
            InitializeComponent();
        }

        public override string EditorName
        {
            get
            {
                return "DSAboutPlugin";
            }
        }

        public override string DisplayName
        {
            get
            {
                Version assyVersion = Assembly.GetEntryAssembly().GetName().Version;
                return AppName + " " + assyVersion.Major + "." + assyVersion.Minor;
            }
        }

        public override void BasePopulate()
        {
            AppName = "Data Station";
            // Joining the lines with Environment.NewLine gives the platform's own line ending.
            AppDetail = "Example Medical GmbH" +
                        System.Environment.NewLine +
                        "Musterstraße 1" +
                        System.Environment.NewLine +
                        "Musterstadt 12345" +
                        System.Environment.NewLine +
                        "Germany";
        }
    } // End of class DSAbout
}
