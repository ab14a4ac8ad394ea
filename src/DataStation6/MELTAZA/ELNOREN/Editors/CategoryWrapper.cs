/*
 * Presents a category stored as an IInformationItem as a DependencyObject so WPF controls can bind
 * to it. The item constructor gets a bindable wrapper from the item and binds most dependency
 * properties to the "Value" of the matching wrapper entry. Those bindings are two-way, except the
 * one-way display name, so UI edits are written back to the item. DisplayTexts mirrors the item's
 * "DisplayName_<language>" properties, and its CollectionChanged handler creates, deletes or
 * rewrites those properties as the collection is edited. The Guid constructor instead builds a
 * detached placeholder with fixed values and no item behind it.
 */
namespace MELTAZA.ELNOREN.Editors
{
    using MELTAZA.ELNOREN.Data;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    public class CategoryWrapper : DependencyObject
    {
        /// <summary>
        /// Registered with null metadata, so each property's default is the CLR default for its
        /// type: null for string and bool?, an empty Guid, 0 for int. ShowColourCode is the
        /// exception, with a default of true.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty GuidProperty = DependencyProperty.Register("Guid", typeof(Guid), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty AllowTimeRecordingProperty = DependencyProperty.Register("AllowTimeRecording", typeof(bool?), typeof(CategoryWrapper), null);
        /// <summary>
        /// Holds the bindable wrapper that every Bind method uses as its binding source; it is set
        /// once in the item constructor.
        /// </summary>
        protected static readonly DependencyProperty BindableWrapper_CategoryItemProperty = DependencyProperty.Register("BindableWrapper_CategoryItem", typeof(IInformationItemBindableWrapper), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty DisplayTextsProperty = DependencyProperty.Register("DisplayTexts", typeof(ObservableCollection<LanguageTextPair>), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty ColourProperty = DependencyProperty.Register("Colour", typeof(string), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty AllowSelectionProperty = DependencyProperty.Register("AllowSelection", typeof(bool?), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty ImportedCategoryProperty = DependencyProperty.Register("ImportedCategory", typeof(bool?), typeof(CategoryWrapper), null);
        public static readonly DependencyProperty ShowColourCodeProperty = DependencyProperty.Register("ShowColourCode", typeof(bool), typeof(CategoryWrapper), new PropertyMetadata(true));

        /// <summary>
        /// InformationItem stays null here and no bindings are made, so any member that reads
        /// InformationItem relies on the item constructor having been used.
        /// </summary>
        public CategoryWrapper(Guid unknownGuid)
        {
            //init unknown category
            this.DisplayName = "{Deleted Category - " + unknownGuid.ToString() + "}";
            this.Guid = unknownGuid;
            this.AllowTimeRecording = true;
            this.AllowSelection = true;
            this.ImportedCategory = false;
            this.DisplayTexts = new ObservableCollection<LanguageTextPair>();
            // -1 is the same value the Index binding falls back to when it cannot produce a value.
            this.Index = -1;
            this.Colour = "#FF0000"; // set a nice red.
            this.ShowColourCode = true;
        }

        public CategoryWrapper(IInformationItem informationItem) : this(informationItem, "English")
        {
        }

        /// <summary>
        /// Order matters: InformationItem and the wrapper must be set before the Bind calls,
        /// because those calls read both. BindColour may add a "Colour" property to the item, so
        /// construction can change the item. DisplayTexts is filled last, after all bindings are in
        /// place.
        /// </summary>
        public CategoryWrapper(IInformationItem informationItem, string displayLanguage)
        {
            this.InformationItem = informationItem;
            this.BindableWrapper_CategoryItem = informationItem.GetBindableInformationItemWrapper();
            this.BindDisplayName(displayLanguage);
            this.BindAllowTimeRecording();
            this.BindAllowSelection();
            this.BindImportedCategory();
            this.BindIndex();
            this.BindColour();
            // Reads the "CategoryGUID" property, passing the item's own Guid as the second
            // argument. The value is copied once and is not bound, so later changes to the item
            // are not reflected here.
            this.Guid = this.InformationItem.GetValueAsGuid("CategoryGUID", this.InformationItem.Guid);
            this.PopulateDisplayTextList();
        }

        /// <summary>
        /// Builds a new collection on each call. The handler is attached only after the loop, so
        /// the initial Adds do not reach the Add branch, which would otherwise create extra
        /// "DisplayName_Undefined" properties. Properties marked IsDeleted are skipped.
        /// </summary>
        public void PopulateDisplayTextList()
        {
            this.DisplayTexts = new ObservableCollection<LanguageTextPair>();
            foreach (KeyValuePair<string, IItemProperty> pair in from property in this.InformationItem.Properties
                                                                 where property.Key.StartsWith("DisplayName_") && !property.Value.IsDeleted
                                                                 select property)
            {
                this.DisplayTexts.Add(new LanguageTextPair(pair.Value));
            }
            this.DisplayTexts.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.DisplayTexts_CollectionChanged);
        }

        private void BindAllowTimeRecording()
        {
            // Binds to the "Value" path of the item's wrapper entry. Two-way mode means assigning
            // AllowTimeRecording writes back to the item, and false is used whenever the binding
            // cannot supply a value.
            Binding binding = new Binding("Value")
            {
                Source = this.BindableWrapper_CategoryItem["AllowTimeRecording"],
                FallbackValue = false,
                Mode = BindingMode.TwoWay
            };
            BindingOperations.SetBinding(this, AllowTimeRecordingProperty, binding);
        }

        private void BindImportedCategory()
        {
            Binding binding = new Binding("Value")
            {
                Source = this.BindableWrapper_CategoryItem["ImportedCategory"],
                FallbackValue = false,
                Mode = BindingMode.TwoWay
            };
            BindingOperations.SetBinding(this, ImportedCategoryProperty, binding);
        }

        private void BindAllowSelection()
        {
            // Unlike the other two flags, AllowSelection falls back to true.
            Binding binding = new Binding("Value")
            {
                Source = this.BindableWrapper_CategoryItem["AllowSelection"],
                FallbackValue = true,
                Mode = BindingMode.TwoWay
            };
            BindingOperations.SetBinding(this, AllowSelectionProperty, binding);
        }

        private void BindIndex()
        {
            Binding binding = new Binding("Value")
            {
                Source = this.BindableWrapper_CategoryItem["Index"],
                FallbackValue = -1,
                Mode = BindingMode.TwoWay
            };
            BindingOperations.SetBinding(this, IndexProperty, binding);
        }

        private void BindDisplayName(string displayLanguage)
        {
            // Key choice, for example: language "Deutsch" looks up "DisplayName_Deutsch". If that
            // key is missing but "DisplayName_English" exists, the English key is bound instead.
            // If neither key exists, DisplayName is first set to the item ID.
            string name = "DisplayName_" + displayLanguage;
            if (!this.InformationItem.Properties.ContainsKey(name))
            {
                // try to use the default "English" language, because that should always be available...
                if (this.InformationItem.Properties.ContainsKey("DisplayName_English"))
                {
                    name = "DisplayName_English";
                }
                else
                {
                    this.DisplayName = this.InformationItem.ID;
                }
            }

            Binding binding = new Binding("Value")
            {
                Source = this.BindableWrapper_CategoryItem[name],
                Mode = BindingMode.OneWay,
            };
            BindingOperations.SetBinding(this, DisplayNameProperty, binding);
        }

        private void BindColour()
        {
            // Adds a white "Colour" property when the item has none, so the item always has a
            // Colour property when the binding is created.
            if (!this.InformationItem.Properties.ContainsKey("Colour"))
            {
                this.InformationItem.SetValue("Colour", "#FFFFFF");
            }

            Binding binding = new Binding("Value")
            {
                Source = this.BindableWrapper_CategoryItem["Colour"],
                Mode = BindingMode.TwoWay,
            };
            BindingOperations.SetBinding(this, ColourProperty, binding);
            
        }

        private void DisplayTexts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Each added pair gets a fresh empty property, and its TextProperty is repointed
                // to it, replacing whatever it held. For example, if "DisplayName_Undefined" and
                // "DisplayName_Undefined1" exist, the loop tries "DisplayName_Undefined1" (suffix
                // becomes 2), then "DisplayName_Undefined2", which is free and is used.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (LanguageTextPair textPair in e.NewItems)
                    {
                        //add new text
                        string newName = "DisplayName_Undefined";
                        int suffix = 1;
                        while (this.InformationItem.Properties.ContainsKey(newName))
                        {
                            newName = "DisplayName_Undefined" + suffix++;
                        }
                        this.InformationItem.SetValue(newName, "");
                        textPair.TextProperty = this.InformationItem.Properties[newName];
                    }
                    break;
                // The property to delete is named from the pair's Language, which is derived from
                // its TextProperty name, so a pair with no TextProperty yields "DisplayName_".
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (LanguageTextPair textPair in e.OldItems)
                    {
                        // remove old text
                        this.InformationItem.DeleteProperty("DisplayName_" + textPair.Language);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // Writes the new pairs' text under their own language and binds each pair to
                    // the item's property.
                    foreach (LanguageTextPair textPair in e.NewItems)
                    {
                        // update text
                        string replaceName = "DisplayName_" + textPair.Language;
                        this.InformationItem.SetValue(replaceName, textPair.Text);
                        textPair.TextProperty = this.InformationItem.Properties[replaceName];
                    }
                    break;
                // Clearing DisplayTexts raises Reset and therefore throws here.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    throw new NotImplementedException("Don't know how to handle a NotifyCollectionChangedAction.Reset");
                // Order is not stored on the item, so moves need no change.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        /// <summary>
        /// Null for placeholder instances built from a Guid.
        /// </summary>
        public IInformationItem InformationItem { get; private set; }

        public string DisplayName
        {
            get
            {
                return (string)base.GetValue(DisplayNameProperty);
            }
            set
            {
                base.SetValue(DisplayNameProperty, value);
            }
        }

        public Guid Guid
        {
            get
            {
                return (Guid)base.GetValue(GuidProperty);
            }
            set
            {
                base.SetValue(GuidProperty, value);
            }
        }

        public bool? AllowTimeRecording
        {
            get
            {
                return (bool?)base.GetValue(AllowTimeRecordingProperty);
            }
            set
            {
                base.SetValue(AllowTimeRecordingProperty, value);
            }
        }

        protected IInformationItemBindableWrapper BindableWrapper_CategoryItem
        {
            get
            {
                return (IInformationItemBindableWrapper)base.GetValue(BindableWrapper_CategoryItemProperty);
            }
            set
            {
                base.SetValue(BindableWrapper_CategoryItemProperty, value);
            }
        }
        public ObservableCollection<LanguageTextPair> DisplayTexts
        {
            get
            {
                return (ObservableCollection<LanguageTextPair>)base.GetValue(DisplayTextsProperty);
            }
            set
            {
                base.SetValue(DisplayTextsProperty, value);
            }
        }

        public int Index
        {
            get
            {
                return (int)base.GetValue(IndexProperty);
            }
            set
            {
                base.SetValue(IndexProperty, value);
            }
        }

        public string Colour
        {
            get
            {
                return (string)base.GetValue(ColourProperty);
            }
            set
            {
                base.SetValue(ColourProperty, value);
            }
        }

        public bool? AllowSelection
        {
            get
            {
                return (bool?)base.GetValue(AllowSelectionProperty);
            }
            set
            {
                base.SetValue(AllowSelectionProperty, value);
            }
        }

        public bool? ImportedCategory
        {
            get
            {
                return (bool?)base.GetValue(ImportedCategoryProperty);
            }
            set
            {
                base.SetValue(ImportedCategoryProperty, value);
            }
        }

        public bool ShowColourCode
        {
            get
            {
                return (bool)base.GetValue(ShowColourCodeProperty);
            }
            set
            {
                base.SetValue(ShowColourCodeProperty, value);
            }
        }

        /// <summary>
        /// A view over one item property. Both getters return an empty string when TextProperty is
        /// null, and both setters then do nothing.
        /// </summary>
        public class LanguageTextPair
        {
            public LanguageTextPair()
            {
            }

            public LanguageTextPair(IItemProperty property)
            {
                this.TextProperty = property;
            }

            public IItemProperty TextProperty { get; set; }
            public string Language
            {
                get
                {
                    if (this.TextProperty != null)
                    {
                        // Takes everything after the first underscore: "DisplayName_English" gives
                        // "English", and "DisplayName_Undefined2" gives "Undefined2".
                        return this.TextProperty.Name.Substring(this.TextProperty.Name.IndexOf('_') + 1);
                    }
                    return string.Empty;
                }
                set
                {
                    if (this.TextProperty != null)
                    {
                        // Setting Language renames the underlying property instead of creating a
                        // new one.
                        this.TextProperty.Name = "DisplayName_" + value;
                    }
                }
            }
            public string Text
            {
                get
                {
                    if (this.TextProperty != null)
                    {
                        return this.TextProperty.Value.ToString();
                    }
                    return string.Empty;
                }
                set
                {
                    if (this.TextProperty != null)
                    {
                        this.TextProperty.Value = value;
                    }
                }
            }
        }
    }
}
