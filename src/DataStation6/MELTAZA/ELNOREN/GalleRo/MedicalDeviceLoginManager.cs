using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.OBCryptoLib;
using MELTAZA.ELNOREN.Tools;
using System.Windows;

namespace MELTAZA.ELNOREN.GalleRo
{
    public enum PasswordCheckResult
    {
        Valid,
        Invalid,
        DuplicateUser
    };

    public class MedicalDeviceLoginManager
    {
        public TranslationsBindableWrapper Translations { get; set; } 

        private InformationItemType medicalDeviceLoginUserItemType;
        private InformationItemType medicalDeviceLoginRootItemType;

        /// <summary>
        /// InformationManager
        /// </summary>
        private readonly IInformationManager informationManager;

        /// <summary>
        /// An information item for the root of all the medical device logins
        /// </summary>
        private IInformationItem medicalDeviceLoginRootItem;

        /// <summary>
        /// An information item for the root of all the medical device logins
        /// </summary>
        public IInformationItem MedicalDeviceLoginRootItem
        {
            get
            {
                if (medicalDeviceLoginRootItem == null)
                {
                    IInformationItem siteSettingsItem = informationManager?.SiteRootItem?.GetItemByPath("SiteLocalisationSettings:SiteSettings", false);
                    if (siteSettingsItem != null)
                    {
                        medicalDeviceLoginRootItem =
                            siteSettingsItem.GetItemByPath("MedicalDeviceLoginRootItemType:MedicalDeviceLogin", false);

                        if (medicalDeviceLoginRootItem == null)
                        {
                            medicalDeviceLoginRootItem = new InformationItem("MedicalDeviceLogin", MedicalDeviceLoginRootItemType);
                            siteSettingsItem.AddItem(medicalDeviceLoginRootItem);
                        }
                    }
                }

                return medicalDeviceLoginRootItem;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MedicalDeviceLoginManager()
        {
            OBAesCrypto.AesKeyGenerator("<aes-key-passphrase>", "<aes-key-salt>");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MedicalDeviceLoginManager(IInformationManager informationManager, string progKey):this()
        {
            ProgKey = progKey;

            this.informationManager = informationManager;
        }

        /// <summary>
        /// Information item type for the root of all the medical device logins
        /// </summary>
        public InformationItemType MedicalDeviceLoginRootItemType
        {
            get
            {
                if (medicalDeviceLoginRootItemType == null)
                {
                    Guid medicalDeviceLoginRootItemTypeGuid = Guid.Parse("5C7181FA-3465-44A2-92F6-F0914EE22933");

                    medicalDeviceLoginRootItemType = new InformationItemType(medicalDeviceLoginRootItemTypeGuid, "MedicalDeviceLoginRootItemType");
                }

                return medicalDeviceLoginRootItemType;
            }
        }

        /// <summary>
        /// Information item type of a medical device login user item
        /// </summary>
        public InformationItemType MedicalDeviceLoginUserItemType
        {
            get
            {
                if (medicalDeviceLoginUserItemType == null)
                {
                    Guid medicalDeviceLoginUserItemTypeGuid = Guid.Parse("8DDA1D44-00B1-483E-B2FD-E50BC2F3228E");

                    medicalDeviceLoginUserItemType = new InformationItemType(medicalDeviceLoginUserItemTypeGuid, "MedicalDeviceLoginUserItemType");
                }

                return medicalDeviceLoginUserItemType;
            }
        }

        public string ProgKey { get; private set; }

        public int SecurityLevel { get; private set; }

        public string TrainingPassword { get; private set; }


        /// <summary>
        /// A list of MedicalDeviceLoginUser items items held within MedicalDeviceLoginUserRootItem 
        /// </summary>
        public List<MdUserViewable> UserItems
        {
            get
            {
                var userItems = new List<MdUserViewable>();

                if (MedicalDeviceLoginRootItem != null)
                {
                    foreach (var item in MedicalDeviceLoginRootItem.SubItems)
                    {
                        var user = new MdUserViewable(item.Value);
                        if (!String.IsNullOrEmpty(ProgKey))
                        {
                            if (user.CompareProgKey(ProgKey))
                            {
                                userItems.Add(user);
                            }
                        }
                        else
                        {
                            userItems.Add(user);
                        }
                    }
                }

                return userItems;
            }
        }

        /// <summary>
        /// A list of MedicalDeviceLoginUser items items held within MedicalDeviceLoginUserRootItem, and there are no duplicates
        /// </summary>
        public List<MdUserViewable> UserItemsNoDuplicates
        {
            get
            {
                var userItems = new List<MdUserViewable>();

                if (MedicalDeviceLoginRootItem != null)
                {
                    foreach (var item in MedicalDeviceLoginRootItem.SubItems)
                    {
                        var user = new MdUserViewable(item.Value);
                        bool addItem = false;

                        if (!String.IsNullOrEmpty(ProgKey))
                        {
                            if (user.CompareProgKey(ProgKey))
                            {
                                if (userItems.Find(
                                    x => (x.CompareProgKey(ProgKey) && String.Compare(x.UserName, user.UserName, StringComparison.OrdinalIgnoreCase) == 0)) == null)
                                {
                                    addItem = true;
                                }
                            }
                        }
                        else
                        {
                            addItem = true;
                        }

                        if(addItem)
                            userItems.Add(user);
                    }
                }

                return userItems;
            }
        }

        public static bool Characters0_255Check(string str)
        {
            foreach (char t in str.ToCharArray())
            {
                if (t > 255) return false;
            }
            return true;
        }

        public PasswordCheckResult CheckPassword(string appName, string progKey, string username, string password)
        {

            PasswordCheckResult result;

            if (UniqueUserName(appName, progKey, username, password) == PasswordCheckResult.DuplicateUser)
            {
                return PasswordCheckResult.DuplicateUser;
            }

            string translatedUserName = TrimUserName(username);

            //
            // Find the user with an entry matching the user name and password.
            // If that user exists then return OK straight away because this is a valid user.
            // If a user does no exist then Validate the entered text to see if it matches
            // the UnlockPIN so that we can tell the difference between entering something invalid
            // or entering the training password because it could be a valid scenario.
            //
            MdUserViewable user = CheckWithPersonalPassword(appName, progKey, translatedUserName, password);

            if (user != null)
            {
                //
                // The user entered their personal information and it is now valid.
                //
                result = PasswordCheckResult.Valid;
            }
            else
            {

                //
                // See if the Password match the training PIN
                //
                user = CheckWithTrainingPassword(appName, progKey, translatedUserName, password);

                if (user != null && SecurityLevel < 0x0010)
                {
                    // the user has entered the unlock pin, register their personal information

                    string personalPassword = string.Empty;
                    if (EnterPersonalPassword(ref personalPassword, password, translatedUserName))
                    {
                        //
                        // This is a valid password
                        //
                        RemoveDuplicateUser(user);
                        user.PersonalPasssword = OBHash.CalcMD5HashAsHex(personalPassword);
                        result = PasswordCheckResult.Valid;
                    }
                    else
                    {
                        // the user has pressed cancel
                        result = PasswordCheckResult.Invalid;
                        SecurityLevel = 0x00ff;

                    }
                }
                else
                {
                    //
                    // The user is new to this device
                    //
                    if (CheckTrainingPassword(appName, progKey, translatedUserName, password) > 0x0f)
                    {
                        //  the user has entered an invalid training password
                        return PasswordCheckResult.Invalid;
                    }


                    string personalPassword = string.Empty;
                    if (EnterPersonalPassword(ref personalPassword, password, translatedUserName))
                    {
                        //
                        // This is a valid password
                        //
                        AddUser(appName, progKey, translatedUserName, password, personalPassword);
                        result = PasswordCheckResult.Valid;
                    }
                    else
                    {
                        // the user has pressed cancel
                        result = PasswordCheckResult.Invalid;
                        SecurityLevel = 0x00ff;

                    }

                }
            }

            return result;
        }

        // entered user names can only be 25 chars long.
        // they are being compared to existing users, which does not allow the comparison to work, if one string was cut short, and the other wasn't
        // so they all need to be cut down to 25 chars, so that comparison works when input usernames are longer than 25 chars.
        private string TrimUserName(string username)
        {
            if (!String.IsNullOrEmpty(username))
            {
                var trimmedUserName = username.Trim();
                if (trimmedUserName.Length > 25)
                {
                    return trimmedUserName.Substring(0, 25);
                }
                return trimmedUserName;
            }
            return username;
        }

        /// <summary>
        /// Unique user check
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="progKey"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private PasswordCheckResult UniqueUserName(string appName, string progKey, string userName, string password)
        {
            PasswordCheckResult result = PasswordCheckResult.Valid;
            var users = FindAllUsers(userName, progKey, password, appName);

            if (users.Count > 1)
            {
                result = PasswordCheckResult.DuplicateUser;
            }

            return result;
        }

        /// <summary>
        /// Remove duplicate MdUsers. If there is more than 1 of the same MdUser, then delete all but one of them.
        /// </summary>
        private void RemoveDuplicateUser(MdUserViewable selectedUser)
        {
            DeleteItem(selectedUser.Item, selectedUser.UserName, selectedUser.AppName);
        }

        /// <summary>
        /// Check the user name and password agains the stored security information and return the appropriate value.
        /// </summary>
        /// <param name="progKey">The current Prog key.</param>
        /// <param name="userName">The name of the user who is attempting to log on to the system.</param>
        /// <param name="password">The password of the user who is attempting to log on to the system.</param>
        /// <returns>The matching user, or null if no stored user matches the user name and password.</returns>
        public MdUserViewable CheckWithTrainingPassword(string appName, string progKey, string userName, string password)
        {

            MdUserViewable user = FindUserWithTrainingPassword(progKey, userName, password);

            if (user != null)
            {
                //
                // Now check that the training password is valid
                //
                string deTp = OBAesCrypto.DecryptString(user.TrainingPasssword, System.Text.Encoding.Unicode);
                CheckTrainingPassword(appName, progKey, userName, deTp);

                TrainingPassword = user.TrainingPasssword;
            }



            return user;
        }

        /// <summary>
        /// Check the user name and password agains the stored security information and return the appropriate value.
        /// </summary>
        /// <param name="progKey">The current Prog key.</param>
        /// <param name="userName">The name of the user who is attempting to log on to the system.</param>
        /// <param name="password">The password of the user who is attempting to log on to the system.</param>

        private MdUserViewable CheckWithPersonalPassword(string appName, string progKey, string userName, string password)
        {
            MdUserViewable user = FindUserWithPassword(progKey, userName, password);

            if (user != null)
            {
                string deTp = OBAesCrypto.DecryptString(user.TrainingPasssword, System.Text.Encoding.Unicode);
                CheckTrainingPassword(appName, progKey, userName, deTp);

                TrainingPassword = user.TrainingPasssword;
            }

            return user;
        }


        /// <summary>
        /// Get a personal password from the user
        /// </summary>
        private bool EnterPersonalPassword(ref string personalPassword, string tp, string userName)
        {
            bool result = false;

            bool invalidPassword;

            do
            {
                invalidPassword = false;
                var personalPasswordDialog = new MdPersonalPasswordDialog
                {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    UserName = userName,
                    Translations = Translations
                };

                var dialogResult = personalPasswordDialog.ShowDialog();
                if (dialogResult == true)
                {
                    personalPassword = personalPasswordDialog.PersonalPassword;

                    // if the user is trying to create a password = unlock pin then tell them to use another password. if they don't then red scanning gets blocked
                    if (personalPassword == tp)
                    {
                        MessageBox.Show(Translations[4113, "Please don't use the Unlock-PIN as your password."].Text, Translations[4100, "Error Logging On"].Text, MessageBoxButton.OK, MessageBoxImage.Error);
                        invalidPassword = true;
                    }
                    else
                    {
                        personalPassword = personalPasswordDialog.PersonalPassword;
                        result = true;
                    }
                }
            } while (invalidPassword);
                
            return result;
        }

        /// <summary>
        /// Find a user item in the list of users.
        /// </summary>
        private MdUserViewable FindUserWithTrainingPassword(string progKey, string userName, string password)
        {
            MdUserViewable result = null;

            string encTp = OBAesCrypto.EncryptString(password, System.Text.Encoding.Unicode);
            string encProg = OBAesCrypto.EncryptString(progKey, System.Text.Encoding.Unicode);

            foreach (var item in this.UserItems)
            {
                if (String.Compare(item.UserName, userName, StringComparison.Ordinal) == 0
                    && String.Compare(item.ProgKey, encProg, StringComparison.Ordinal) == 0
                    && String.Compare(item.TrainingPasssword, encTp, StringComparison.Ordinal) == 0)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        public List<MdUserViewable> FindAllUsers(string userName, string progKey, string password, string appName)
        {
            List<MdUserViewable> result = new List<MdUserViewable>();

            string encProg = OBAesCrypto.EncryptString(progKey, System.Text.Encoding.Unicode);

            var lv = CheckTrainingPassword(appName, progKey, userName, password);
            if (lv < 0)
            {
                // just a safety - never allow the system to see the user as a duplicate user
                // if the entered user name is the unlock passaord, then another copy of it could be saved when the user logged in with the unlock PW
                // then when they logged in with their personal password, this user handler would see two copies of their user, when we truly only want to see their personal user

                foreach (var item in this.UserItems)
                {
                    if (String.Compare(item.UserName, userName, StringComparison.Ordinal) == 0
                        && String.Compare(item.ProgKey, encProg, StringComparison.Ordinal) == 0)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Find a user item in the list of users.
        /// </summary>
        private MdUserViewable FindUserWithPassword(string progKey, string userName, string password)
        {
            MdUserViewable result = null;

            string encP = OBHash.CalcMD5HashAsHex(password);
            string encProg = OBAesCrypto.EncryptString(progKey, System.Text.Encoding.Unicode);

            foreach (var item in this.UserItems)
            {
                if (String.Compare(item.UserName, userName, StringComparison.Ordinal) == 0
                    && String.Compare(item.ProgKey, encProg, StringComparison.Ordinal) == 0
                    && String.Compare(item.PersonalPasssword, encP, StringComparison.Ordinal) == 0)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Invoke the check password method in the on board driver and return the integer result.
        /// </summary>
        private int CheckTrainingPassword(string appName, string progKey, string userName, string obTp)
        {
            SecurityLevel = 0x00ff;
            try
            {
                this.ProgKey = progKey;

                var driver = new OBDLibWrapper();
                this.SecurityLevel = driver.CheckPassword(appName, progKey, userName, obTp);
            }
            catch (Exception ex)
            {
                OBLogger.WriteOBLog("Checking UnlockPIN", ex.Message, OBLogger.LogTypeFlag.LOG_TO_FILE);
            }

            return SecurityLevel;
        }

        public void AddUser(string appName, string progKey, string userName, string obTp, string password)
        {
            IInformationItem medicalDeviceLoginUserItem = new InformationItem("MedicalDeviceLoginUser", MedicalDeviceLoginUserItemType);

            medicalDeviceLoginUserItem.SetValue("AppName", OBAesCrypto.EncryptString(appName, System.Text.Encoding.Unicode));

            medicalDeviceLoginUserItem.SetValue("ProgKey", OBAesCrypto.EncryptString(progKey, System.Text.Encoding.Unicode));

            medicalDeviceLoginUserItem.SetValue("UserName", userName);

            TrainingPassword = OBAesCrypto.EncryptString(obTp, System.Text.Encoding.Unicode);
            medicalDeviceLoginUserItem.SetValue("TrainingPasssword", TrainingPassword);
            medicalDeviceLoginUserItem.SetValue("PersonalPasssword", OBHash.CalcMD5HashAsHex(password));

            this.MedicalDeviceLoginRootItem.AddItem(medicalDeviceLoginUserItem);

            // because the way users are saved and validated has changed, there might already be an invalid copy of this user saved. if there is, get rid of it
            string encCurrentAppName = OBAesCrypto.EncryptString(appName, System.Text.Encoding.Unicode);
            DeleteItem(medicalDeviceLoginUserItem, userName, encCurrentAppName);

        }


        /// <summary>
        /// Delete an item in the collection
        /// </summary>
        /// <param name="userItem"></param>
        private void DeleteItem(IInformationItem userItem, string userName, string encCurrentAppName)
        {
            if (this.MedicalDeviceLoginRootItem != null)
            {
                foreach (var item in this.MedicalDeviceLoginRootItem)
                {
                    if (item.Guid != userItem.Guid && !item.IsDeleted && (String.Compare(userName, item.GetValueAsString("UserName"), StringComparison.Ordinal) == 0))
                    {
                        string encAppName = item.GetValueAsString("AppName");

                        if (String.Compare(encCurrentAppName, encAppName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            this.MedicalDeviceLoginRootItem.DeleteItem(item.Guid, false);
                        }
                    }
                }
            }
        }
    }
}
