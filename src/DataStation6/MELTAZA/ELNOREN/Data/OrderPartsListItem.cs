/*
 * One line of an order parts list: quantity, article name and description as bindable dependency
 * properties, plus a plain Guid.
 */
using System;
using System.Windows;

namespace MELTAZA.ELNOREN.Data
{
    public class OrderPartsListItem : DependencyObject, MELTAZA.ELNOREN.Data.Models.IOrderPartsListItem
    {
        /// <summary>
        /// Registered without metadata, so Quantity starts at 0 and negative values are accepted;
        /// nothing here checks the range.
        /// </summary>
        public static readonly DependencyProperty QuantityProperty = DependencyProperty.Register("Quantity", typeof(int), typeof(OrderPartsListItem));

        public int Quantity
        {
            get
            {
                return (int)GetValue(QuantityProperty);
            }
            set
            {
                SetValue(QuantityProperty, value);
            }
        }

        /// <summary>
        /// Leaves every value at its default: Quantity 0, name and description null, Guid empty.
        /// </summary>
        public OrderPartsListItem()
        {
        }

        /// <summary>
        /// Sets the three bindable values from the arguments and sets Guid to Guid.Empty, so an
        /// item built as (2, name, description) starts with the same Guid as the parameterless
        /// form.
        /// </summary>
        public OrderPartsListItem(int quantity, string name, string description)
        {
            this.Quantity = quantity;
            this.ArticleName = name;
            this.ArticleDescription = description;
            this.Guid = Guid.Empty;
        }

        public static readonly DependencyProperty ArticleNameProperty = DependencyProperty.Register("ArticleName", typeof(string), typeof(OrderPartsListItem));

        public string ArticleName
        {
            get
            {
                return (string)GetValue(ArticleNameProperty);
            }
            set
            {
                SetValue(ArticleNameProperty, value);
            }
        }

        public static readonly DependencyProperty ArticleDescriptionProperty = DependencyProperty.Register("ArticleDescription", typeof(string), typeof(OrderPartsListItem));

        public string ArticleDescription
        {
            get
            {
                return (string)GetValue(ArticleDescriptionProperty);
            }
            set
            {
                SetValue(ArticleDescriptionProperty, value);
            }
        }

        /// <summary>
        /// A plain auto-property rather than a dependency property, so changing it raises no change
        /// notification for bindings.
        /// </summary>
        public Guid Guid { get; set; }
    }
}
