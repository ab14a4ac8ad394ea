/*
 * Holds the text an about view shows: version and detail are WPF dependency properties, and the
 * name is inherited from the base editor. The constructor fills all three with placeholder values
 * that stay until something overwrites them. The display name joins the name and the version with
 * a space.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Editors
{
    public class AboutEditor : DocumentEditor
    {
        public static readonly DependencyProperty AppVersionProperty =
            DependencyProperty.Register("AppVersion", typeof(string), typeof(AboutEditor));

        public string AppVersion
        {
            get { return (string)GetValue(AppVersionProperty); }
            set { SetValue(AppVersionProperty, value); }
        }

        public static readonly DependencyProperty AppDetailProperty =
            DependencyProperty.Register("AppDetail", typeof(string), typeof(AboutEditor));

        public string AppDetail
        {
            get { return (string)GetValue(AppDetailProperty); }
            set { SetValue(AppDetailProperty, value); }
        }

        public AboutEditor ()
            : base()
        {
            // Runs a virtual method from the constructor, so an override in a subclass executes
            // before that subclass's own constructor body.
            BasePopulate();
        }

        public override string EditorName
        {
            get { return "BaseAboutPlugin"; }
        }

        public override string DisplayName
        {
            // With the defaults from BasePopulate, this reads "test app name 1.1".
            get { return this.AppName + " " + AppVersion; }
        }

        public virtual void BasePopulate()
        {
            AppVersion = "1.1";
            AppName = "test app name";
            AppDetail = "Additional Info";
        }

        protected override bool UseStandardTaskPaneContext
        {
            get { return false; }
        }
    }
}
