/*
 * Bindable customs line built from one engine product: the constructor derives declared value,
 * quantity, English title, weight and SKU, and each setter raises PropertyChanged only when the
 * value changes.
 */
using System;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Windows;

namespace JSON.GTA.Logistics.BRADARIO
{
    public class OrderProduct : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        /// <summary>
        /// Backing field for the explicit event; NonSerialized keeps subscribers out of
        /// serialisation.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        //产品界面类
        public OrderProduct(LogisticsProduct2 product)
        {
            // The invoice amount is the line total, unit declared value times quantity: 2.5 for 4
            // pieces gives 10; a zero or negative unit value gives 0.
            if (product.DeclareValue > 0)
            {
                this.InvoiceAmount = product.DeclareValue * product.Quantity;//设置该项商品的总融价
            }
            else
            {
                this.InvoiceAmount = 0;
            }
            this.InvoicePcs = product.Quantity;//商品数量
            this.InvoiceTitle = product.TradeNameEn;//英文品名
            // Without a positive declared weight InvoiceWeight stays null, which Submit sends as a
            // null invoice_weight.
            if (product.DeclareWeight > 0)
            {
                this.InvoiceWeight = product.DeclareWeight;//设置该商品的申报重量
            }
            
            this.Sku = product.SkuCode;
        }

        #region 发票价值

        /// <summary>
        /// Nullable so the UI can leave the amount empty; the constructor always sets a number.
        /// </summary>
        private double? _invoiceAmount;
        public double? InvoiceAmount
        {
            get { return _invoiceAmount; }
            set
            {
                if (_invoiceAmount != value)
                {
                    _invoiceAmount = value;
                    this.OnPropertyChanged("InvoiceAmount");
                }
            }
        }

        #endregion

        #region 数量

        /// <summary>
        /// Copied from the product quantity without a range check.
        /// </summary>
        private int _invoicePcs;
        public int InvoicePcs
        {
            get { return _invoicePcs; }
            set
            {
                if (_invoicePcs != value)
                {
                    _invoicePcs = value;
                    this.OnPropertyChanged("InvoicePcs");
                }
            }
        }
        #endregion

        #region 品名

        private string _invoiceTitle;
        public string InvoiceTitle
        {
            get { return _invoiceTitle; }
            set
            {
                if (_invoiceTitle != value)
                {
                    _invoiceTitle = value;
                    this.OnPropertyChanged("InvoiceTitle");
                }
            }
        }
        #endregion

        #region 重量
        private double? _invoiceWeight;
        public double? InvoiceWeight
        {
            get { return _invoiceWeight; }
            set
            {
                if (_invoiceWeight != value)
                {
                    _invoiceWeight = value;
                    this.OnPropertyChanged("InvoiceWeight");
                }
            }
        }
        #endregion

        #region 海关编码

        private string _sku;
        public string Sku
        {
            // Blank SKUs read as null, so both an empty string and spaces are sent as a null sku
            // in the create request.
            get { return string.IsNullOrWhiteSpace(_sku) ? null : _sku; }
            set
            {
                // Compares the raw value, so switching between two different blank strings still
                // raises a change.
                if (_sku != value)
                {
                    _sku = value;
                    this.OnPropertyChanged("Sku");
                }
            }
        }


        #endregion
    }
}
