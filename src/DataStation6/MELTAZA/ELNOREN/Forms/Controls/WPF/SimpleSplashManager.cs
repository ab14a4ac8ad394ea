/*
 * Holds a splash screen's texts, progress and image settings as WPF dependency properties on one
 * shared manager, which becomes the DataContext of a single static SimpleSplashWindow so the
 * window can bind to them. GetSimpleSplashManager creates the manager on first use and calls
 * Initialise, which builds the window if needed and binds it; Show, Hide and Close then act on
 * that window. Close drops only the window, so a later GetSimpleSplashManager rebuilds it for the
 * same manager, while CloseSplashScreen also discards the manager so the next one starts from
 * constructor defaults.
 */
using System.Windows;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
	public class SimpleSplashManager : DependencyObject
	{
		/// <summary>
		/// Registered without metadata, so each property starts at its type default (null, 0 or
		/// false) until set; the constructor and Reset override the two image flags.
		/// </summary>
		public static readonly DependencyProperty SplashHeadingProperty = DependencyProperty.Register(
			"SplashHeading", typeof(string), typeof(SimpleSplashManager));

		public static readonly DependencyProperty SplashDescriptionProperty = DependencyProperty.Register(
			"SplashDescription", typeof(string), typeof(SimpleSplashManager));

		public static readonly DependencyProperty SplashStatusProperty = DependencyProperty.Register(
			"SplashStatus", typeof(string), typeof(SimpleSplashManager));

		public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register(
			"ProgressValue", typeof(int), typeof(SimpleSplashManager));

		public static readonly DependencyProperty ProgressMaxProperty = DependencyProperty.Register(
			"ProgressMax", typeof(int), typeof(SimpleSplashManager));

		public static readonly DependencyProperty ShowProgressProperty = DependencyProperty.Register(
			"ShowProgress", typeof(bool), typeof(SimpleSplashManager));

		public static readonly DependencyProperty ProgressIndeterminateProperty = DependencyProperty.Register(
			"ProgressIndeterminate", typeof(bool), typeof(SimpleSplashManager));

		public static readonly DependencyProperty SplashImageProperty = DependencyProperty.Register(
			"SplashImage", typeof(ImageSource), typeof(SimpleSplashManager));

		public static readonly DependencyProperty ShowSplashImageProperty = DependencyProperty.Register(
			"ShowSplashImage", typeof(bool), typeof(SimpleSplashManager));

		public static readonly DependencyProperty ShowCustomImageProperty = DependencyProperty.Register(
			"ShowCustomImage", typeof(bool), typeof(SimpleSplashManager));

		/// <summary>
		/// Static, so the window is shared by every manager; Initialise fills it and Close empties
		/// it.
		/// </summary>
		private static SimpleSplashWindow simpleSplashWindow;
		/// <summary>
		/// Created on the first GetSimpleSplashManager call and cleared only by CloseSplashScreen.
		/// </summary>
		private static SimpleSplashManager simpleSplashManagerInstance = null;

		public string SplashHeading
		{
			get { return (string) GetValue(SplashHeadingProperty); }
			set { SetValue(SplashHeadingProperty, value); }
		}

		public string SplashDescription
		{
			get { return (string) GetValue(SplashDescriptionProperty); }
			set { SetValue(SplashDescriptionProperty, value); }
		}

		public string SplashStatus
		{
			get { return (string) GetValue(SplashStatusProperty); }
			set { SetValue(SplashStatusProperty, value); }
		}

		public int ProgressValue
		{
			get { return (int) GetValue(ProgressValueProperty); }
			set { SetValue(ProgressValueProperty, value); }
		}

		public int ProgressMax
		{
			get { return (int) GetValue(ProgressMaxProperty); }
			set { SetValue(ProgressMaxProperty, value); }
		}

		public bool ShowProgress
		{
			get { return (bool) GetValue(ShowProgressProperty); }
			set { SetValue(ShowProgressProperty, value); }
		}

		public bool ProgressIndeterminate
		{
			get { return (bool) GetValue(ProgressIndeterminateProperty); }
			set { SetValue(ProgressIndeterminateProperty, value); }
		}

		public ImageSource SplashImage
		{
			get { return (ImageSource) GetValue(SplashImageProperty); }
			set { SetValue(SplashImageProperty, value); }
		}

		public bool ShowSplashImage
		{
			get { return (bool) GetValue(ShowSplashImageProperty); }
			set { SetValue(ShowSplashImageProperty, value); }
		}

		public bool ShowCustomImage
		{
			get { return (bool) GetValue(ShowCustomImageProperty); }
			set { SetValue(ShowCustomImageProperty, value); }
		}

		/// <summary>
		/// Private, so instances come only from GetSimpleSplashManager; the standard splash image
		/// is shown rather than the custom one by default.
		/// </summary>
		private SimpleSplashManager()
		{
			this.ShowSplashImage = true;
			this.ShowCustomImage = false;
		}


		public static SimpleSplashManager GetSimpleSplashManager()
		{
			if (simpleSplashManagerInstance == null)
			{
				simpleSplashManagerInstance = new SimpleSplashManager();
			}

			// Runs on every call, not just the first, so a window closed through Close is rebuilt
			// here and bound to the same manager with its current values.
			simpleSplashManagerInstance.Initialise();
			return simpleSplashManagerInstance;
		}

		public void Initialise()
		{
			// Null before first use and after Close; a new window is built in either case.
			if (simpleSplashWindow == null)
			{
				simpleSplashWindow = new SimpleSplashWindow();
			}

			// Rebinding on each call lets a freshly built window pick up the manager's current
			// values.
			simpleSplashWindow.DataContext = this;
		}

		/// <summary>
		/// Returns the image flags to the constructor's values and clears texts and progress to
		/// empty and zero, but leaves SplashImage unchanged.
		/// </summary>
		public void Reset()
		{
			this.ShowSplashImage = true;
			this.ShowCustomImage = false;
			this.SplashHeading = "";
			this.SplashDescription = "";
			this.SplashStatus = "";
			this.ShowProgress = false;
			this.ProgressIndeterminate = false;
			this.ProgressValue = 0;
			this.ProgressMax = 0;
		}

		public void Show()
		{
			simpleSplashWindow.Show();
			simpleSplashWindow.Refresh();
		}

		public void Hide()
		{
			simpleSplashWindow.Hide();
		}

		public void Close()
		{
			// Repeated calls do nothing harmful; clearing the field lets Initialise build a new
			// window later.
			if (simpleSplashWindow != null)
			{
				simpleSplashWindow.Close();
			}
			simpleSplashWindow = null;
		}

		/// <summary>
		/// Close the splashscreen if it happens to still be open
		/// </summary>
		public static void CloseSplashScreen()
		{
			if (simpleSplashManagerInstance != null)
			{
				simpleSplashManagerInstance.Close();
				// Dropping the instance makes the next GetSimpleSplashManager start from
				// constructor defaults instead of reusing old texts.
				simpleSplashManagerInstance = null;

			}
		}

		public static void ResetSplashScreen()
		{
			// Does nothing when no manager exists.
			if (simpleSplashManagerInstance != null)
			{
				simpleSplashManagerInstance.Reset();
			}
		}
	}
}
