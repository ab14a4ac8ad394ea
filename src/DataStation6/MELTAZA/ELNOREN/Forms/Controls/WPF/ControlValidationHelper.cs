/*
 * Attaches WPF validation rules to the NumericTextBox and ValidatableDatePicker controls in a
 * visual tree and later combines their error state into one ValidityStatus. The static factory
 * builds an instance and walks the tree from a root visual. For each control with a Fieldname, it
 * binds the control's Value to the matching entry of the data wrapper and reads "<field>-min",
 * "-max", "-visible" and "-required" settings from the field customisation item. Every control
 * given a rule, plus any registered later through AddControlForValidation or
 * AddValidationRuleToBinding, goes into validatedObjects, which GetControlsValidity folds into a
 * single status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// This class contains a set of static methods for creating validating bindings and checking validity.
    /// </summary>
    /// <example>Example usage below:
    /// The following line should be added to the constructor after the controls have been initialised.
    /// 
    /// private ControlValidationHelper controlValidationHelper;
    /// this.controlValidationHelper = ControlValidationHelper.CreateNewInstanceAndValidatingBindings(this.bindableWrapper_Data, this.fieldCustomisationItem, this);
    /// </example>
    /// <see cref="ValidityStatus"/> is separate from <see cref="ValidationError"/>
    public class ControlValidationHelper
    {
        /// <summary>
        /// Gets or sets the bindable wrapper_ data, used to bind Data coming from the project manager.
        /// </summary>
        /// <value>The bindable wrapper_ data.</value>
        public IInformationItemBindableWrapper BindableWrapper_Data { get; set; }

        /// <summary>
        /// Gets or sets the field customisation item.
        /// </summary>
        /// <value>The field customisation item.</value>
        public IInformationItem FieldCustomisationItem { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlValidationHelper" /> class.
        /// </summary>
        /// <param name="dataBindableWrapper">The data bindable wrapper.</param>
        /// <param name="fieldCustomisationItem">The field customisation item.</param>
        public ControlValidationHelper(IInformationItemBindableWrapper dataBindableWrapper, IInformationItem fieldCustomisationItem)
        {
            this.BindableWrapper_Data = dataBindableWrapper;
            this.FieldCustomisationItem = fieldCustomisationItem;
        }

        /// <summary>
        /// The validated objects, will contain controls with validation rules.
        /// </summary>
        protected System.Collections.Generic.HashSet<DependencyObject> validatedObjects = new System.Collections.Generic.HashSet<DependencyObject>();

        /// <summary>
        /// Recursively scans objects for NumericTextBox and ValidatableDatePicker controls and creates the appropriate validating bindings.
        /// </summary>
        /// <param name="v">The visual to recurse.</param>
        protected virtual void CreateValidatingBindings(Visual v)
        {
            NumericTextBox ntb = v as NumericTextBox;
            if (ntb != null)
            {
                // Controls without a Fieldname get no binding, but their children are still
                // scanned below.
                if (!String.IsNullOrEmpty(ntb.Fieldname))
                {
                    if (this.BindableWrapper_Data != null)
                    {
                        Binding b = new Binding();
                        // The source is the wrapper entry named by the field, and the path is its
                        // Value property, so edits flow both ways into that entry.
                        b.Source = this.BindableWrapper_Data[ntb.Fieldname];
                        // A zero FixedOffset means no converter; any other offset is handed to
                        // FixedOffsetConverter as its parameter.
                        if (ntb.FixedOffset != 0)
                        {
                            b.Converter = new FixedOffsetConverter();
                            b.ConverterParameter = ntb.FixedOffset;
                        } // if (ntb.FixedOffset)

                        b.Mode = BindingMode.TwoWay;
                        b.Path = new PropertyPath("Value");
                        MeasurementValidationRule measurementValidityChecker = new MeasurementValidationRule();
                        // Stored limits are cast to int?, so a setting must be an int or absent; a
                        // missing key gives null and no limit. FieldCustomisationItem must be
                        // non-null on this path.
                        measurementValidityChecker.Minimum = (int?)((IPropertiesCollection)FieldCustomisationItem).GetValue(ntb.Fieldname + "-min", null);
                        measurementValidityChecker.Maximum = (int?)((IPropertiesCollection)FieldCustomisationItem).GetValue(ntb.Fieldname + "-max", null);
                        bool? displayControl = (bool?)((IPropertiesCollection)FieldCustomisationItem).GetValue(ntb.Fieldname + "-visible", null);
                        // A missing "-visible" setting counts as visible. A hidden control gets no
                        // RequiresValue, so an empty hidden field cannot fail as required.
                        if (displayControl ?? true)
                        {
                            measurementValidityChecker.RequiresValue = (bool?)((IPropertiesCollection)FieldCustomisationItem).GetValue(ntb.Fieldname + "-required", null);

                        } // if (displayControl)

                        // Makes the rule run when the source pushes a value into the control, not
                        // only when the user types, so loaded data is checked at once.
                        measurementValidityChecker.ValidatesOnTargetUpdated = true;
                        b.ValidationRules.Add(measurementValidityChecker);
                        BindingOperations.SetBinding(ntb, NumericTextBox.ValueProperty, b);
                        if (!(displayControl ?? true))
                        {
                            // Hidden, not Collapsed, so the control keeps its place in the layout.
                            ntb.Visibility = Visibility.Hidden;
                        } // if (!displayControl)

                        // Registering v here is what makes this control count in
                        // GetControlsValidity.
                        validatedObjects.Add(v);
                    }
                    else
                    {
                        // If there's no information manager, and thus data bindable wrapper
                        Binding existingBinding = BindingOperations.GetBinding(ntb, NumericTextBox.ValueProperty);
                        // Without a data wrapper, a binding already on the control is reused.
                        // Otherwise a binding to a DummyBindingSource is made so the rule has
                        // something to attach to. Min, max and visibility are not applied on this
                        // path; "-required" always is.
                        DummyBindingSource dummyInformationItemBindableWrapper = null;

                        if (existingBinding == null)
                        {

                            existingBinding = new Binding();
                            dummyInformationItemBindableWrapper = new DummyBindingSource();
                            existingBinding.Source = dummyInformationItemBindableWrapper;
                            existingBinding.Mode = BindingMode.TwoWay;
                            existingBinding.Path = new PropertyPath("DummyPath");
                        }

                        MeasurementValidationRule measurementValidityChecker = new MeasurementValidationRule();
                        measurementValidityChecker.RequiresValue = (bool?)((IPropertiesCollection)FieldCustomisationItem).GetValue(ntb.Fieldname + "-required", null);
                        measurementValidityChecker.ValidatesOnTargetUpdated = true;
                        existingBinding.ValidationRules.Add(measurementValidityChecker);
                        // Rebinding with the same or new Binding activates the added rule on the
                        // control.
                        BindingOperations.SetBinding(ntb, NumericTextBox.ValueProperty, existingBinding);
                        validatedObjects.Add(v);
                    }
                } // if (!ns.IsNullOrEmpty(ntb.Fieldname))                
            }
            else
            {
                // Only reached when v is not a NumericTextBox, so a control is never treated as
                // both kinds.
                ValidatableDatePicker vdp = v as ValidatableDatePicker;
                if (vdp != null)
                {
                    if (!String.IsNullOrEmpty(vdp.Fieldname))
                    {
                        if (this.BindableWrapper_Data != null)
                        {
                            Binding b = new Binding();
                            b.Source = this.BindableWrapper_Data[vdp.Fieldname];
                            b.Mode = BindingMode.TwoWay;
                            b.Path = new PropertyPath("Value");
                            DateValidationRule dtValidityChecker = new DateValidationRule();
                            // An unparseable date is reported as Invalid rather than as some
                            // milder status.
                            dtValidityChecker.StatusIfInvalidDate = ValidityStatus.Invalid;
                            bool? displayControl = (bool?)((IPropertiesCollection)FieldCustomisationItem).GetValue(vdp.Fieldname + "-visible", null);
                            // As with numbers, a date field that is not visible is never marked as
                            // required.
                            if (displayControl ?? true)
                            {
                                dtValidityChecker.RequiresValue = (bool?)((IPropertiesCollection)FieldCustomisationItem).GetValue(vdp.Fieldname + "-required", null);
                            } // if (displayControl)

                            dtValidityChecker.ValidatesOnTargetUpdated = true;
                            b.ValidationRules.Add(dtValidityChecker);

                            BindingOperations.SetBinding(vdp, ValidatableDatePicker.ValueProperty, b);
                            if (!(displayControl ?? true))
                            {
                                vdp.Visibility = Visibility.Hidden;
                            } // if (!displayControl)

                            validatedObjects.Add(v);
                        }
                        else
                        {
                            // If there's no information manager, and thus data bindable wrapper
                            Binding existingBinding = BindingOperations.GetBinding(vdp, ValidatableDatePicker.ValueProperty);
                            DummyBindingSource dummyInformationItemBindableWrapper = null;

                            if (existingBinding == null)
                            {

                                existingBinding = new Binding();
                                dummyInformationItemBindableWrapper = new DummyBindingSource();
                                existingBinding.Source = dummyInformationItemBindableWrapper;
                                existingBinding.Mode = BindingMode.TwoWay;
                                existingBinding.Path = new PropertyPath("DummyPath");
                            }

                            DateValidationRule dateValidityChecker = new DateValidationRule();
                            dateValidityChecker.StatusIfInvalidDate = ValidityStatus.Invalid;
                            dateValidityChecker.RequiresValue = (bool?)((IPropertiesCollection)FieldCustomisationItem).GetValue(vdp.Fieldname + "-required", null);
                            dateValidityChecker.ValidatesOnTargetUpdated = true;
                            existingBinding.ValidationRules.Add(dateValidityChecker);
                            BindingOperations.SetBinding(vdp, ValidatableDatePicker.ValueProperty, existingBinding);
                            validatedObjects.Add(v);

                        }
                    } // if (!ns.IsNullOrEmpty(vdp.Fieldname))
                } // if (vdp)
            }

            // Recursion goes through the logical tree, including below matched controls. Children
            // that are not Visual, such as plain strings, are skipped along with anything beneath
            // them.
            foreach (var child in LogicalTreeHelper.GetChildren(v))
            {
                if (child is Visual)
                {
                    CreateValidatingBindings(child as Visual);
                }
            }
        } // CreateValidatingBindings()

        /// <summary>
        /// For controls validated by other means; null is ignored and the set drops duplicates.
        /// </summary>
        public virtual void AddControlForValidation(DependencyObject controlForValidation)
        {
            if (controlForValidation != null)
            {
                validatedObjects.Add(controlForValidation);
            } // if (controlForValidation != null)
        } // AddControlForValidation()

        /// <summary>
        /// Works only when the property already has a binding expression; the rule is added to its
        /// parent Binding. The control is registered only in that case.
        /// </summary>
        public virtual void AddValidationRuleToBinding(Control control, DependencyProperty dependencyProperty, ValidationRule rule, bool clearOtherRules = false)
        {
            if (control != null && dependencyProperty != null)
            {
                var bindingExpression = control.GetBindingExpression(dependencyProperty);
                if (bindingExpression != null && bindingExpression.ParentBinding != null)
                {
                    AddValidationRuleToBinding(bindingExpression.ParentBinding, rule, clearOtherRules);
                    validatedObjects.Add(control);
                } // if (bindingExpression != null)
            } // if (control != null && dependencyProperty != null)
        } // AddValidationRuleToBinding()

        protected virtual void AddValidationRuleToBinding(Binding b, ValidationRule rule, bool clearOtherRules = false)
        {
            if (b != null)
            {
                // Clearing happens before adding, so passing a null rule with clearOtherRules true
                // strips every rule from the binding.
                if (clearOtherRules)
                {
                    b.ValidationRules.Clear();
                } // if (clearOtherRules)

                if (rule != null)
                {
                    b.ValidationRules.Add(rule);
                } // if (rule != null)
            } // if (b != null)
        } // AddValidationRuleToBinding()

        /// <summary>
        /// Call after the controls are initialised, since the scan only finds controls already
        /// present under rootVisual.
        /// </summary>
        public static ControlValidationHelper CreateNewInstanceAndValidatingBindings(IInformationItemBindableWrapper dataBindableWrapper, IInformationItem fieldCustomisationItem, Visual rootVisual)
        {
            ControlValidationHelper returnObject = new ControlValidationHelper(dataBindableWrapper, fieldCustomisationItem);
            returnObject.CreateValidatingBindings(rootVisual);

            return returnObject;
        } // CreateNewInstanceAndValidatingBindings()

        /// <summary>
        /// Gets the validity of all applicable controls in the object recorded in the controlValidationHelper.
        /// </summary>
        /// <returns>ValidityStatus</returns>
        /// <see cref="ValidityStatus"/>
        public virtual ValidityStatus GetControlsValidity()
        {
            // Starts at Valid and folds in each registered control's status with CombineStatuses,
            // so an empty set returns Valid.
            ValidityStatus status = ValidityStatus.Valid;
            if (this.validatedObjects != null)
            {
                foreach (var element in this.validatedObjects)
                {
                    status = StandardEnumerationHelpers.CombineStatuses(status, GetControlValidity(element));
                } // foreach (var element in this.validatedObjects)
            }
            return status;
        } // GetControlsValidity()

        public static ValidityStatus GetControlValidity(DependencyObject dependencyObject)
        {
            // The cast -1 is a marker for no recorded status; a control without errors returns it
            // unchanged, and CombineStatuses decides how it weighs against other statuses.
            ValidityStatus status = (ValidityStatus)(-1);
            if (Validation.GetHasError(dependencyObject))
            {
                // If HasError is set but the error list is empty, the control reports Invalid.
                status = ValidityStatus.Invalid;
                var errorCollection = Validation.GetErrors(dependencyObject);
                if (errorCollection.Count > 0)
                {
                    bool foundAValidationErrorInfo = false;
                    // With errors present, the marker is restored so the result is built only from
                    // the statuses the errors carry.
                    status = (ValidityStatus)(-1);
                    foreach (ValidationError ve in errorCollection)
                    {
                        // Only errors whose content is an OBValidationErrorInfo carry a status;
                        // other error content is passed over here.
                        OBValidationErrorInfo ei = ve.ErrorContent as OBValidationErrorInfo;
                        if (ei != null)
                        {
                            foundAValidationErrorInfo = true;
                            status = StandardEnumerationHelpers.CombineStatuses(status, ei.ValidityStatus);
                        } // if (ei != null)
                    } // foreach (ValidationError ve in errorCollection)

                    // If no error carried a status, for example a plain string message, the
                    // control is counted as Invalid.
                    if (!foundAValidationErrorInfo)
                    {
                        status = ValidityStatus.Invalid;
                    } // if (!foundAValidationErrorInfo)
                } // if (errorCollection.Count > 0)
            }
            return status;
        } // GetControlValidity()

    } // ControlValidationHelper

    /// <summary>
    /// Gives the fallback two-way binding a readable and writable property, so the binding can be
    /// evaluated and validation rules can run without real data.
    /// </summary>
    public class DummyBindingSource
    {
        public object DummyPath { get; set; }
    } // class DummyBindingSource

} // namespace
