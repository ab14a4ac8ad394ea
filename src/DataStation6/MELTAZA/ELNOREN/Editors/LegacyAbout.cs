#region using

using System;
using System.Windows;

#endregion
namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for LegacyAbout.xaml
    /// </summary>
    public partial class LegacyAbout : AboutEditor
    {
        /// <summary>Initializes a new instance of the <see cref="LegacyAbout" /> class.</summary>
        public LegacyAbout()
        {
            // Loads the empty XAML, so all content comes from the AboutEditor base.
            InitializeComponent();
        }


        #region properties

        #region EditorName

        /// <summary>Contains the name of this Editor</summary>
        public override string EditorName
        {
            get { return "LegacyAboutPlugin"; }
        }

        #endregion

        #region ShowCEMark

        /// <summary>ShowCEMark: DependencyProperty to show or hide the small ce-mark</summary>
        public static readonly DependencyProperty ShowCEMarkProperty =
            DependencyProperty.Register("ShowCEMark", typeof(bool), typeof(LegacyAbout));

        /// <summary>ShowCEMark: DependencyProperty to show or hide the small ce-mark</summary>
        public bool ShowCEMark
        {
            // Stays false until set, since the property is registered without a default value.
            get { return (bool)GetValue(ShowCEMarkProperty); }
            set { SetValue(ShowCEMarkProperty, value); }
        }

        #endregion
        #region DisplayName

        /// <summary>DisplayName: gets a string to show at the caption bar of the Ribbon</summary>
        public override string DisplayName
        {
            get
            {
                Version v = new Version(AppVersion);
                return AppName + " " + v.Major + "." + v.Minor;
            }
        }


        #endregion

        #endregion

        #region public methods

        /// <summary>Final part to populate display Data</summary>
        public override void BasePopulate()
        {
            // Fixed texts for name and manufacturer; they overwrite whatever was set before this
            // final populate step.
            AppName = "Legacy Application";
            AppDetail = "EvvoDor Healthcare";
        }

        #endregion
    }
}
