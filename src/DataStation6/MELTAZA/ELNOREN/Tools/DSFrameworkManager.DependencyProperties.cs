/*
 * Registers the dependency properties that hold the framework manager's bindable state: status bar
 * text, progress and visibility, data-lock and connection status, database and site settings,
 * translations, authorisation, the current user and warning messages. Because the class derives
 * from DependencyObject, its values are tied to the thread that created the instance, so they must
 * be read and set from that thread. Each name passed to Register must be unique for this owner
 * type, or the static initialiser throws when the type is first used. Properties registered
 * without metadata default to false for Boolean, 0 for Int32 and null for strings, interfaces and
 * collections.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Tools
    {
    public partial class DSFrameworkManager : DependencyObject
        {
        #region DP Registers

        /// <summary>
        /// The four status-bar registrations are private, so only code inside this class can pass
        /// them to GetValue or SetValue; other classes reach these values only through members the
        /// class exposes.
        /// </summary>
        private static readonly DependencyProperty StatusBarTextProperty =
            DependencyProperty.Register("StatusBarText", typeof(String), typeof(DSFrameworkManager));

        /// <summary>
        /// The default is written as 0.0 because WPF checks that a default value matches the
        /// registered type, and an Int32 literal 0 would make registration of this Double property
        /// throw.
        /// </summary>
        private static readonly DependencyProperty StatusBarProgressCurrentProperty =
            DependencyProperty.Register("StatusBarProgressCurrent", typeof(Double), typeof(DSFrameworkManager),
                new FrameworkPropertyMetadata(0.0));

        private static readonly DependencyProperty StatusBarProgressMaxProperty =
            DependencyProperty.Register("StatusBarProgressMax", typeof(Double), typeof(DSFrameworkManager),
                new FrameworkPropertyMetadata(0.0));

        private static readonly DependencyProperty ShowProgressProperty =
            DependencyProperty.Register("ShowProgress", typeof(Boolean), typeof(DSFrameworkManager),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ShowStatusBarProperty =
            DependencyProperty.Register("ShowStatusBar", typeof(Boolean), typeof(DSFrameworkManager));

        /// <summary>
        /// AutoHideStatusBar is the only Boolean here that defaults to true; ShowStatusBar,
        /// SuppressStatusBar and every other Boolean start false.
        /// </summary>
        public static readonly DependencyProperty AutoHideStatusBarProperty =
            DependencyProperty.Register("AutoHideStatusBar", typeof(Boolean), typeof(DSFrameworkManager),
            new PropertyMetadata(true));

        public static readonly DependencyProperty SuppressStatusBarProperty =
            DependencyProperty.Register("SuppressStatusBar", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty StatusBarMessageHistoryProperty =
            DependencyProperty.Register("StatusBarMessageHistory", typeof(String), typeof(DSFrameworkManager));

        public static readonly DependencyProperty DataLockedByAnotherClientProperty =
            DependencyProperty.Register("DataLockedByAnotherClient", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty DataLockUserMessageProperty =
            DependencyProperty.Register("DataLockUserMessage", typeof(String), typeof(DSFrameworkManager));

        /// <summary>
        /// ConnectionOK and ConnectionBroken are independent flags with no change or coerce
        /// callbacks, so nothing here keeps them opposite; both start false, meaning neither state
        /// is reported until one is set.
        /// </summary>
        public static readonly DependencyProperty ConnectionOKProperty =
            DependencyProperty.Register("ConnectionOK", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty ConnectionBrokenProperty =
            DependencyProperty.Register("ConnectionBroken", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty ConnectionErrorProperty =
            DependencyProperty.Register("ConnectionError", typeof(String), typeof(DSFrameworkManager));

        public static readonly DependencyProperty DBServerProperty =
            DependencyProperty.Register("DBServer", typeof(String), typeof(DSFrameworkManager));

        public static readonly DependencyProperty DBNameProperty =
            DependencyProperty.Register("DBName", typeof(String), typeof(DSFrameworkManager));

        public static readonly DependencyProperty SiteNameProperty =
            DependencyProperty.Register("SiteName", typeof(String), typeof(DSFrameworkManager));

        public static readonly DependencyProperty UseOBDBServiceProperty =
            DependencyProperty.Register("UseOBDBService", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty AllowFeedbackProperty =
            DependencyProperty.Register("AllowFeedback", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty ConnectToSQLCEProperty =
            DependencyProperty.Register("ConnectToSQLCE", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty CustomConnectionMethodProperty =
            DependencyProperty.Register("CustomConnectionMethod", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty OBServiceServerProperty =
            DependencyProperty.Register("OBServiceServer", typeof(String), typeof(DSFrameworkManager));

        /// <summary>
        /// ApplicationDescriptions and WarningMessages have no default, so they read as null until
        /// an instance is assigned; leaving the default empty also keeps one collection from being
        /// shared by every manager.
        /// </summary>
        public static readonly DependencyProperty ApplicationDescriptionsProperty = DependencyProperty.Register(
                "ApplicationDescriptions", typeof(ObservableCollection<string>), typeof(DSFrameworkManager));

        public static readonly DependencyProperty TranslationsProperty = DependencyProperty.Register(
            "Translations", typeof(TranslationsBindableWrapper), typeof(DSFrameworkManager));

        /// <summary>
        /// Authoriser and CurrentSiteItem are typed by interface, so SetValue accepts any
        /// implementing object and throws for a value of another type.
        /// </summary>
        public static readonly DependencyProperty AuthoriserProperty = DependencyProperty.Register
            ("Authoriser", typeof(IOBAuth), typeof(DSFrameworkManager));

        public static readonly DependencyProperty CurrentSiteItemProperty = DependencyProperty.Register
            ("CurrentSiteItem", typeof(IInformationItem), typeof(DSFrameworkManager));

        public static readonly DependencyProperty AllowLogoutProperty =
            DependencyProperty.Register("AllowLogout", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty ShowADUserProperty =
            DependencyProperty.Register("ShowADUser", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty CurrentMDUserProperty =
            DependencyProperty.Register("CurrentMDUser", typeof(String), typeof(DSFrameworkManager));

        public static readonly DependencyProperty MDUserLoggedOnProperty =
            DependencyProperty.Register("MDUserLoggedOn", typeof(Boolean), typeof(DSFrameworkManager));

        public static readonly DependencyProperty HasWarningMessagesProperty =
            DependencyProperty.Register("HasWarningMessages", typeof(Boolean), typeof(DSFrameworkManager));

        /// <summary>
        /// HasPendingOrders is registered as Int32, so it holds an integer defaulting to 0, and
        /// SetValue throws if given a value of another type such as Boolean.
        /// </summary>
        public static readonly DependencyProperty HasPendingOrdersProperty =
            DependencyProperty.Register("HasPendingOrders", typeof(Int32), typeof(DSFrameworkManager));

        public static readonly DependencyProperty WarningMessagesProperty =
            DependencyProperty.Register("WarningMessages", typeof(ObservableCollection<WarningMessage>), typeof(DSFrameworkManager));

        #endregion

        /// <summary>
        /// A nested delegate type with no parameters and no return value; its instances can wrap
        /// any method of that shape.
        /// </summary>
        public delegate void PopulatePluginsViewableListDelegate();
    }
}
