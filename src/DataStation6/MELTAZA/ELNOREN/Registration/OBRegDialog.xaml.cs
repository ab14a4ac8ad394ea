/*
 * Registration dialog that holds a list of registerable products and shows one OBRegCtrl for the
 * selected product inside PanelRegCtrl. Setting SelectedProduct, including from Initialize, builds
 * a fresh control for that product and swaps it in for the previous one, moving the event
 * subscriptions across. Message changes from the active control are mirrored into TextMessages,
 * and the Apply Licence button validates the active control's registration. Translation requests
 * from the controls go to the handlers of this dialog's RequestTranslation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.Registration;

namespace MELTAZA.ELNOREN.Registration
{
    // <summary>
    // Interaction logic for OBRegDialog.xaml
    // </summary>
    public partial class OBRegDialog
    {
        public static readonly DependencyProperty RegisterableProductsProperty = DependencyProperty.Register("RegisterableProducts", typeof(System.Collections.ObjectModel.ObservableCollection<RegisterableProduct>), typeof(OBRegDialog));
        public static readonly DependencyProperty MultipleApplicationsProperty = DependencyProperty.Register("MultipleApplications", typeof(bool), typeof(OBRegDialog));
        /// <summary>
        /// Registered with a change callback, so every new value rebuilds the registration control;
        /// assigning the same product again does not.
        /// </summary>
        public static readonly DependencyProperty SelectedProductProperty = DependencyProperty.Register("SelectedProduct", typeof(RegisterableProduct), typeof(OBRegDialog), new PropertyMetadata(SelectedProductProperty_Changed));

        /// <summary>
        /// We have been sent in the CompanyDetails for the application
        /// </summary>
        public Dictionary<string, string> CompanyDetails { get; set; }

        /// <summary>
        /// Must be attached before Initialize, because labels are translated there. Each new
        /// control receives the delegate as it stands when that control is created.
        /// </summary>
        public event EventHandler<TranslationEventArgs> RequestTranslation;



        public System.Collections.ObjectModel.ObservableCollection<RegisterableProduct> RegisterableProducts
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<RegisterableProduct>)GetValue(RegisterableProductsProperty); }
            set { SetValue(RegisterableProductsProperty, value); }
        }

  
        public bool MultipleApplications
        {
            get
            {
                var value = GetValue(MultipleApplicationsProperty);
                // Returns false unless a boolean true is stored.
                return value is bool && (bool)value;
            }
            set { SetValue(MultipleApplicationsProperty, value); }
        }

        public RegisterableProduct SelectedProduct
        {
            get { return (RegisterableProduct)GetValue(SelectedProductProperty); }
            set { SetValue(SelectedProductProperty, value); }
        }

        private static void SelectedProductProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dlg = d as OBRegDialog;
            if (dlg != null)
            {
                dlg.ShowControlForCurrentProduct();
            }
        }

        /// <summary>
        /// Chosen in the constructor: the given default, otherwise the first product, otherwise
        /// null.
        /// </summary>
        private readonly RegisterableProduct defaultProduct;

        private OBRegCtrl currentRegControl;

        public OBRegDialog()
        {
            InitializeComponent();
        }

        public OBRegDialog(IList<RegisterableProduct> products, RegisterableProduct defaultProduct)
            : this()
        {
            // The products list must not be null, since the collection is built from it.
            RegisterableProducts = new System.Collections.ObjectModel.ObservableCollection<RegisterableProduct>(products);
            if (defaultProduct != null)
            {
                this.defaultProduct = defaultProduct;
            }
            else
            {
                // With no default and an empty list, defaultProduct stays null and Initialize then
                // shows no control.
                if (products.Count > 0)
                {
                    this.defaultProduct = products[0];
                }
            }
        }

        public void Initialize()
        {
            Title = OnRequestTranslation(20035, "Registration ...");
            ButtonApplyLicence.Content = OnRequestTranslation(20038, "Apply Licence");
            ButtonClose.Content = OnRequestTranslation(99527, "Close");
            // True as soon as there is at least one product, even a single one.
            MultipleApplications = (RegisterableProducts != null && RegisterableProducts.Count > 0);
            // A non-null default triggers SelectedProductProperty_Changed, which builds and shows
            // the first control.
            SelectedProduct = defaultProduct;
            if (currentRegControl != null)
            {
                currentRegControl.RegisterApplicationSelectionChanged(SelectedProduct as RegisterableProduct);
            }
        }


        private OBRegCtrl InitialiseRegControl(RegisterableProduct product)
        {
            // Built hidden and stretched to fill its panel. CompanyDetails comes from a value
            // shared by all RegisterableProduct instances, not from this product or from this
            // dialog's own CompanyDetails.
            var ro = new OBRegCtrl
            {
                ProgramVersion = product.ProgramVersion,
                ProductCodeVersion = product.ProductCodeVersion,
                ProductCode = product.ProductCode,
                ApplicationCode = product.ApplicationCode,
                RegisteredApplication = product.RegisteredApplication,
                ApplicationName = product.ApplicationName,
                Editions = product.Editions,
                Edition = product.Edition,
                CompanyDetails = RegisterableProduct.CompanyDetails,
                Visibility = Visibility.Hidden
            };
            ro.PropertyChanged += oBRegCtrl_PropertyChanged;

            // Adds the dialog's current handler list; handlers attached to the dialog later do not
            // reach this control.
            ro.RequestTranslation += RequestTranslation;

            ro.VerticalAlignment = VerticalAlignment.Stretch;
            ro.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Initialize runs last, after the translation handler is attached, because it
            // translates labels and loads the registration details immediately.
            ro.Initialize();

            return ro;
        }

        private void ShowControlForCurrentProduct()
        {
            // A null selection leaves the current control in place.
            if(SelectedProduct != null)
            {
            var newControl = InitialiseRegControl(SelectedProduct);
            if (newControl != null)
            {
                // The old control is unhooked and removed so its messages no longer reach
                // TextMessages.
                if (currentRegControl != null)
                {
                    currentRegControl.PropertyChanged -= oBRegCtrl_PropertyChanged;
                    currentRegControl.PropertyChanged -= oBRegCtrl_PropertyChanged;
                    currentRegControl.RequestTranslation -= RequestTranslation;
                    currentRegControl.Visibility = Visibility.Hidden;
                    PanelRegCtrl.Children.Remove(currentRegControl);
                }
                PanelRegCtrl.Children.Add(newControl);
                newControl.Visibility = Visibility.Visible;

                currentRegControl = null;
                currentRegControl = newControl;
            }
            }

        }

        /// <summary>
        /// Ask for a translation of UI Texts
        /// </summary>
        /// <param name="textId">ID for the text</param>
        /// <param name="defaultText">Default text, if the translation is not available</param>
        private string OnRequestTranslation(int textId, string defaultText)
        {
            // Same rules as the control's version: the default text when there are no subscribers,
            // otherwise the Text left by the handlers.
            string result = defaultText;
            if (this.RequestTranslation != null)
            {
                TranslationEventArgs eventArgs = new TranslationEventArgs(textId, defaultText);
                this.RequestTranslation(this, eventArgs);
                result = eventArgs.Text;
            }

            return result;
        }

        private void oBRegCtrl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copies the whole accumulated message buffer, not only the latest line.
            if(e.PropertyName == "Messages")
            {
                this.TextMessages.Text = ((OBRegCtrl) sender).Messages;
            }

        }

        #region Events

        private void ButtonApplyLicence_Click(object sender, RoutedEventArgs e)
        {
            if (currentRegControl != null)
            {
                // Adds a blank line to the control's messages, since its Messages setter appends.
                currentRegControl.Messages = string.Empty;
                // A control that is already registered skips validation and only reports it. This
                // is also the only branch that sets RegistrationApplied.
                if (currentRegControl.IsRegisteredApplication == false)
        {
                    if (currentRegControl.ValidateRegistration())
            {
                        MessageBox.Show(OnRequestTranslation(20022, "Thank you, successfully registered."));
                // Setting DialogResult closes the window when it was opened with ShowDialog.
                DialogResult = true;
            }
                    else if (!string.IsNullOrEmpty(currentRegControl.Messages))
            {
                        // On failure the control's accumulated messages are shown, including the
                        // format message when the product code is malformed.
                        MessageBox.Show(currentRegControl.Messages);
                    }
                }
                else
                {
                    this.RegistrationApplied = true;
                    MessageBox.Show("This appliction is already registered.");
                }
            }
        }

        /// <summary>
        /// used to indicate whether the button has been pressed and the licensing key has been used
        /// </summary>
        public bool RegistrationApplied { get; set; }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion


    }
}
