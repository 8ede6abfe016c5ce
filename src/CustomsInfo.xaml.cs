/*
 * Shows the customs product list of an order and lets the user delete entries. The list arrives
 * through the Datas dependency property, and deletion edits that same collection in place, so the
 * bound order sees the change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using System.Collections.ObjectModel;
using JSON.GTA.Logistics.BRADARIO;
using JSON.GTA.Logistics.BRADARIO.Properties;
namespace JSON.GTA.Logistics.BRADARIO
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        /// <summary>
        /// Defaults to null, and the delete handler does nothing until a collection is bound.
        /// </summary>
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas",
       typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));

        public CustomsInfo()
        {
            InitializeComponent();
        }


        public ObservableCollection<OrderProduct> Datas
        {
            get { return (ObservableCollection<OrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Each row's delete button carries its product in Tag.
            ImageButton deleteBtn = (ImageButton)sender;
            ObservableCollection<OrderProduct> products = Datas;
            if (products != null)
            {
                // At least one customs product must remain, so deleting the last one shows a
                // message instead; with three items, two can be removed.
                if (products.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        OrderProduct product = deleteBtn.Tag as OrderProduct;
                        // Removing from the ObservableCollection notifies bound views at once.
                        products.Remove(product);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Properties.Resources.ProductContainsAtLeastOneCustoms);
                }
            }
        }
    }
}
