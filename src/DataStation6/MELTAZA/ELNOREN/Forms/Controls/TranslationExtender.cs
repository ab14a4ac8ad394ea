/*
 * Adds TranslationID, TranslationDefault and TranslationPropertyName properties to every Control
 * on a form and keeps them as ControlTranslationInfo entries in a dictionary keyed by control. The
 * Set methods create entries lazily and drop them once both the ID and the default are cleared;
 * int.MinValue marks an entry that has a default but no usable ID. The Get methods return the
 * declared default values for controls with no entry, so the designer generates no code for them.
 * After Translator is assigned, TranslateAll writes each control's translated text into its Text
 * or into the named property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Forms.Controls
{
    // This designer extends the Control class
    [ProvideProperty("TranslationPropertyName", typeof(Control))]
    [ProvideProperty("TranslationDefault", typeof(Control))]
    [ProvideProperty("TranslationID", typeof(Control))]
    public class TranslationExtender : System.ComponentModel.Component, IExtenderProvider
    {
        /// <summary>
        /// Source of translations for TranslateAll; while it is null, TranslateAll does nothing.
        /// </summary>
        private Data.IZalmeZa translator = null;
        /// <summary>
        /// Copied onto every entry that exists when SummaryTooltipsEnabled is set; entries created
        /// later start with the ControlTranslationInfo default of false.
        /// </summary>
        private bool summaryTooltipsEnabled = false;
        /// <summary>
        /// Holds one entry per control that has any extended property set; a control without an
        /// entry reports the getters' default values.
        /// </summary>
        private readonly Dictionary<Control, Data.ControlTranslationInfo> translatedControls = new Dictionary<Control, Data.ControlTranslationInfo>();

        #region Component Designer generated code

        // Best practice!  You must declare this constructor to support the VS designer
        public TranslationExtender()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {

        }

        #endregion

        #region IExtenderProvider Members

        /// <summary>
        /// Every Control can be extended and nothing else can; any other object, including null,
        /// gets false.
        /// </summary>
        public bool CanExtend(object extendee)
        {
            bool canExtend = false;

            if (extendee is Control)
            {
                canExtend = true;
            }

            return canExtend;
        }

        #endregion

        #region Property Getters and Setters

        // NOTE: You MUST assign the DefaultValueAttribute at the lowest level or the designer will not
        // recognize it, and always think the property has been set, resulting in code being generated
        // in the code-behind.
        [DefaultValue("")]
        [Category("Translation")]
        public string GetTranslationID(Control control)
        {
            string returnVal = string.Empty;

            if (translatedControls.ContainsKey(control))
            {
                Data.ControlTranslationInfo ctInfo = translatedControls[control];

                if (ctInfo != null)
                {
                    // An ID of int.MinValue marks a declared but unparsable ID; it is reported as
                    // "", which matches DefaultValue(""), so the designer treats the property as
                    // unset.
                    if(ctInfo.TranslationID > int.MinValue)
                        returnVal = ctInfo.TranslationID.ToString();
                }
            }

            return returnVal;
        }



        [DefaultValue("")]
        [Category("Translation")]
        public string GetTranslationDefault(Control control)
        {
            string returnVal = string.Empty;

            if (translatedControls.ContainsKey(control))
            {
                Data.ControlTranslationInfo ctInfo = translatedControls[control];

                if (ctInfo != null && !String.IsNullOrEmpty(ctInfo.TranslationDefault))
                {
                    returnVal = ctInfo.TranslationDefault;
                }
            }

            return returnVal;
        }


        [DefaultValue("Text")]
        [Category("Translation")]
        public string GetTranslationPropertyName(Control control)
        {
            // "Text" is returned when there is no entry or when the stored name is null or empty,
            // which matches DefaultValue("Text").
            string returnVal = "Text";

            if (translatedControls.ContainsKey(control))
            {
                Data.ControlTranslationInfo ctInfo = translatedControls[control];

                if (ctInfo != null && !String.IsNullOrEmpty(ctInfo.TargetControlProperty))
                {
                    returnVal = ctInfo.TargetControlProperty;
                }
            }

            return returnVal;
        }



        public void SetTranslationPropertyName(Control control, string propertyName)
        {
            Data.ControlTranslationInfo ctInfo;

            if (translatedControls.ContainsKey(control))
            {
                ctInfo = translatedControls[control];

                if (ctInfo != null && !String.IsNullOrEmpty(ctInfo.TargetControlProperty))
                {
                    ctInfo.TargetControlProperty = propertyName;
                }
            }
            else
            {
                // A new entry is created for any name, including "Text". TargetControl is set
                // before the entry is added so that the info can read the control's Name and Text.
                ctInfo = new Data.ControlTranslationInfo();
                ctInfo.TargetControl = control;
                ctInfo.TargetControlProperty = propertyName;

                translatedControls.Add(control, ctInfo);
            }
        }



        public void SetTranslationID(Control control, string textID)
        {
            int textValue;

            // For example, "42" stores 42. An empty string, null or "abc" fails to parse and takes
            // the else branch, which clears the ID.
            if (int.TryParse(textID, out textValue))
            {
                Data.ControlTranslationInfo ctInfo;

                if (translatedControls.ContainsKey(control))
                {
                    ctInfo = translatedControls[control];
                    ctInfo.TranslationID = textValue;
                }
                else
                {
                    ctInfo = new Data.ControlTranslationInfo();
                    ctInfo.TargetControl = control;
                    ctInfo.TranslationID = textValue;
                    translatedControls.Add(control, ctInfo);
                }
            }
            else
            {
                // With no usable ID, an entry without a default is removed entirely. An entry with
                // a default keeps it and gets int.MinValue, so TranslateAll skips it. If the
                // control has no entry, nothing is created.
                if (translatedControls.ContainsKey(control))
                {
                    Data.ControlTranslationInfo ctInfo = translatedControls[control];
                    if (String.IsNullOrEmpty(ctInfo.TranslationDefault))
                    {
                        translatedControls.Remove(control);
                    }
                    else
                    {
                        ctInfo.TranslationID = int.MinValue;
                    }
                }
            }
        }


        public void SetTranslationDefault(Control control, string textDefault)
        {
            if (!String.IsNullOrEmpty(textDefault))
            {
                Data.ControlTranslationInfo ctInfo;

                if (translatedControls.ContainsKey(control))
                {
                    ctInfo = translatedControls[control];
                    ctInfo.TranslationDefault = textDefault;
                }
                else
                {
                    ctInfo = new Data.ControlTranslationInfo();
                    ctInfo.TranslationDefault = textDefault;
                    ctInfo.TargetControl = control;
                    // The ID is set to int.MinValue so that a default alone never causes a
                    // translation.
                    ctInfo.TranslationID = int.MinValue;

                    translatedControls.Add(control, ctInfo);
                }
            }
            else
            {
                if (translatedControls.ContainsKey(control))
                {
                    Data.ControlTranslationInfo ctInfo = translatedControls[control];

                    // Clearing the default mirrors SetTranslationID: the entry is removed when the
                    // ID is also unset. Otherwise only the default is blanked, and TranslateAll
                    // then falls back to the control's current Text.
                    if (ctInfo.TranslationID == int.MinValue)
                    {
                        translatedControls.Remove(control);
                    }
                    else
                    {
                        ctInfo.TranslationDefault = string.Empty;
                    }
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Each entry with a valid ID is passed to Translator.GetTranslation(id, default). With
        /// ZalmeZa as the translator, a missing ID 42 with default "OK" yields "?42: OK", and a
        /// failed file read yields "#42: OK".
        /// </summary>
        public void TranslateAll()
        {
            if (Translator != null)
            {
                foreach (KeyValuePair<Control, Data.ControlTranslationInfo> trans in translatedControls)
                {
                    Control control = trans.Key;
                    Data.ControlTranslationInfo tInfo = trans.Value;

                    if (control != null && tInfo != null)
                    {
                        // Only translate valid translation ID's.
                        if (tInfo.TranslationID > int.MinValue)
                        {
                            string defVal = tInfo.TranslationDefault;

                            // If the default value isn't set for some reason, use the control text
                            if (String.IsNullOrEmpty(defVal))
                                defVal = control.Text;

                            // Any property name other than "Text" is looked up by reflection as a
                            // public property of that exact name. If no such property exists, the
                            // translation is fetched and then discarded. SetValue throws
                            // ArgumentException if the property cannot take a string.
                            if (!String.IsNullOrEmpty(tInfo.TargetControlProperty) && tInfo.TargetControlProperty != "Text")
                            {
                                Type controlType = control.GetType();
                                PropertyInfo pInfo = controlType.GetProperty(tInfo.TargetControlProperty);

                                string translation = Translator.GetTranslation(tInfo.TranslationID, defVal);
                                if (pInfo != null)
                                    pInfo.SetValue(control, translation, null);
                            }
                            else
                                control.Text = Translator.GetTranslation(tInfo.TranslationID, defVal);
                        }
                    }
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// This property is hidden from the property grid, so it must be assigned in code before
        /// TranslateAll is called.
        /// </summary>
        [Browsable(false)]
        public Data.IZalmeZa Translator
        {
            get { return translator; }
            set { translator = value; }
        }



        [DefaultValue(false)]
        [Browsable(false)]
        public bool SummaryTooltipsEnabled
        {
            get { return summaryTooltipsEnabled; }
            // The flag is pushed to each existing entry. ControlTranslationInfo attaches or
            // detaches its MouseHover handler only when its own flag changes, so setting the same
            // value repeatedly does not add duplicate handlers.
            set
            {
                summaryTooltipsEnabled = value;
                foreach (Data.ControlTranslationInfo info in translatedControls.Values)
                {
                    info.SummaryTooltipsEnabled = value;
                }
            }
        }
        #endregion
    }
}
