/*
 * A dialog that shows the caller's ConnectionDefinitions in a combo box and edits the chosen
 * item's password in a password box. PasswordEnc holds Base64 text of bytes encrypted by
 * OBDesCrypto. Choosing an item decrypts its password into the box, and leaving that item or
 * pressing OK encrypts the box back into it. Edits go straight into the setting objects, so Cancel
 * does not undo passwords already saved by switching items.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.OBCryptoLib;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms
{
    /// <summary>
    /// Interaction logic for AppSpecificDBConnectionsWindow.xaml
    /// </summary>
    public partial class AppSpecificDBConnectionsWindow : Window
    {
        public ITranslationsBindableWrapper Translations
        {
            get { return (ITranslationsBindableWrapper)this.GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }

        public ObservableCollection<AppDBConnectionSetting> ConnectionDefinitions
        {
            get { return (ObservableCollection<AppDBConnectionSetting>)GetValue(ConnectionDefinitionsProperty); }
            set { SetValue(ConnectionDefinitionsProperty, value); }
        }

        public static readonly DependencyProperty ConnectionDefinitionsProperty =
            DependencyProperty.Register("ConnectionDefinitions", typeof(ObservableCollection<AppDBConnectionSetting>), typeof(AppSpecificDBConnectionsWindow));
        public static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(AppSpecificDBConnectionsWindow));
        
        
        public AppSpecificDBConnectionsWindow()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The current item is saved here because SelectionChanged only saves an item when it
            // loses the selection.
            UpdatePE(cmbConnectionDefinitions.SelectedItem as AppDBConnectionSetting);
            this.DialogResult = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (ConnectionDefinitions != null &&  ConnectionDefinitions.Count > 0)
            {
                // Setting the index fires SelectionChanged, which loads the first item's password;
                // with no items nothing is selected, and OK then passes null, which UpdatePE
                // ignores.
                cmbConnectionDefinitions.SelectedIndex = 0;
            }
        }

        private void cmbConnectionDefinitions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old item must be saved from the box before UpdateFromPE overwrites the box with
            // the new item's password.
            if( e.RemovedItems != null && e.RemovedItems.Count == 1)
            {
                UpdatePE(e.RemovedItems[0] as AppDBConnectionSetting);
            }
            if( e.AddedItems != null && e.AddedItems.Count == 1)
            {
                UpdateFromPE(e.AddedItems[0] as AppDBConnectionSetting);
            }
        }

        private static byte[] ConvertStringToByteArray(string s)
        {
            return Convert.FromBase64String(s);
        }

        private void UpdateFromPE(AppDBConnectionSetting appDbConnectionSetting)
        {
            if (appDbConnectionSetting != null)
            {
                // Decrypt
                txtUserPwd.Clear();
                // The box was cleared first, so an item with no stored password shows empty
                // instead of the previous item's text.
                if ( ! string.IsNullOrEmpty(appDbConnectionSetting.PasswordEnc) )
                {
                    // Key and IV are static on OBDesCrypto and are set before each use, so
                    // decrypting here matches what UpdatePE encrypted.
                    OBDesCrypto.DesKey = "DESKEY__";
                    OBDesCrypto.DesIV = "DESIV___";
                    try
                    {
                        byte[] bytearrayfile;
                        bytearrayfile = MELTAZA.ELNOREN.Forms.AppSpecificDBConnectionsWindow.ConvertStringToByteArray(appDbConnectionSetting.PasswordEnc);
                        txtUserPwd.Password = OBDesCrypto.DecryptString(bytearrayfile);
                    }
                    catch (Exception ex)
                    {
                        // Bad Base64 or a failed decrypt is only written to the console and leaves
                        // the box empty.
                        Console.WriteLine(ex.ToString());
                    }
                }
            }
        }

        private void UpdatePE(AppDBConnectionSetting appDbConnectionSetting)
        {
            if (appDbConnectionSetting != null)
            {
                // Encrypt only after password is entered, otherwise clear the stored value
                if ( string.IsNullOrEmpty( txtUserPwd.Password ) )
                {
                    // An empty box clears the stored password and skips encryption.
                    appDbConnectionSetting.PasswordEnc = "";
                    return;
                }
                OBDesCrypto.DesKey = "DESKEY__";
                OBDesCrypto.DesIV = "DESIV___";
                byte[] bytearrayfile;
                bytearrayfile = OBDesCrypto.EncryptString(txtUserPwd.Password);
                try
                {
                    // Base64 turns the encrypted bytes into text for the string property;
                    // ConvertStringToByteArray reverses this on load.
                    appDbConnectionSetting.PasswordEnc = Convert.ToBase64String(bytearrayfile);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
