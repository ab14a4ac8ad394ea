using System;
using System.Windows;
using System.Windows.Threading;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// The splash window of SimpleSplashManager, which is its data context.
    /// </summary>
    public partial class SimpleSplashWindow : Window
    {
        public SimpleSplashWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Draws the window now, while the caller keeps the dispatcher busy.
        /// </summary>
        public void Refresh()
        {
            Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate { }));
        }
    }
}
