/*
 * Wraps one engine order as an editable, bindable shipment form and submits it to the carrier in
 * two steps. reset copies the receiver, weight, tracking number, remark and products from the
 * Source order into change-notifying properties. Submit first calls the create-order endpoint,
 * which returns the server order id, tracking number and reference number, and then calls the
 * post-order endpoint. On success it marks the order submitted and writes a LogisticsPackage back
 * onto Source. A rejected request shows up in ErrorMessage, and IDataErrorInfo flags a missing
 * channel for the UI.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using System.Linq;
using System.Collections.Specialized;
using JSON.GTA.Logistics.BRADARIO.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.BRADARIO
{
    //发货界面绑定类
    public class BRADARIOOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// A null order is rejected at once because reset initialises every field from it.
        /// </summary>
        public BRADARIOOrder(LogisticsOrder2 order)
        {
            if (order == null)
                throw new ArgumentNullException("order");
            this.Source = order;
            reset();
        }

        /// <summary>
        /// Can be called again to discard edits; it overwrites the buyer fields, weight, tracking
        /// number and remark with Source values.
        /// </summary>
        public void reset()
        {
            BuyerAddress = Source.Receiver.Street;//街道地址
            BuyerCity = Source.Receiver.City;//城市
            BuyerState = Source.Receiver.Province;//省、州
            BuyerPostCode = Source.Receiver.Postcode;//邮政编码
            BuyerPhone = Source.Receiver.Mobile;//手机
            BuyerTelePhone = Source.Receiver.Tel;//电话
            BuyerName = Source.Receiver.Name;//姓名
            // Matches the receiver's country code against the shared country list; when no entry
            // has that code BuyerCountry becomes null and Submit sends a null country.
            BuyerCountry = Country2Collection.Current.FirstOrDefault(p => p.Code == Source.Receiver.Country.Code);//国家
            Weight = Source.DeclareWeight;//重量
            // Starts from the previous shipment's tracking number; Submit replaces it with the one
            // the server returns.
            Epcode = Source.OldLogistics.TrackingNumber;//运单号
            Remark = Source.Remark;//定单备注
            // Only a non-empty product list replaces ContainProduct, so with no products it keeps
            // its current value, which is null right after construction.
            if (Source.Products != null && Source.Products.Count() > 0)
            {
                ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)));//海关报关信息
            }

        }


        /// <summary>
        /// 提交订单：创建订单后交运，成功时把运单交回原引擎数据
        /// </summary>
        public void Submit()
        {
            // Checked before any network call: without a channel there is no product_id to send,
            // so only the validation message is shown.
            if (Channel == null)
            {
                ErrorMessage = Resources.InvoiceChannel;
                return;
            }
            // Credentials are read fresh on each submit; the stored array holds the customer user
            // id at index 0 and the customer id at index 1, as LoginWindow.login writes them.
            string[] cusIdToken = new CusIdAndToken().CusIdToken;
            CustomerUserID = cusIdToken[0];
            CustomerID = cusIdToken[1];
            JObject jResult = null;
            // Creation runs only while no server order id is known. If creation succeeded earlier
            // but posting failed, a second Submit skips straight to posting the same order instead
            // of creating it again.
            if (string.IsNullOrEmpty(Order_ID))
            {
                // The whole object is serialised to one JSON string and sent in the single query
                // parameter param. Each customs product becomes one invoice line, and
                // orderInvoiceParam is null when there is no product list.
                var param = new
                {
                    customer_id = CustomerID,
                    customer_userid = CustomerUserID,
                    order_customerinvoicecode = CustomerInvoiceCode,
                    product_id = Channel.Id,
                    consignee_name = BuyerName,
                    consignee_address = BuyerAddress,
                    country = BuyerCountry?.Code,
                    consignee_city = BuyerCity,
                    consignee_state = BuyerState,
                    consignee_postcode = BuyerPostCode,
                    consignee_telephone = BuyerTelePhone,
                    consignee_mobile = BuyerPhone,
                    buyerid = BuyerID,
                    weight = Weight,
                    orderInvoiceParam = ContainProduct?.Select(p => new { invoice_title = p.InvoiceTitle, invoice_pcs = p.InvoicePcs, invoice_amount = p.InvoiceAmount, invoice_weight = p.InvoiceWeight, sku = p.Sku })
                };
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("param", JsonConvert.SerializeObject(param));
                // Helper.Request throws on transport errors, non-JSON replies or a reply without
                // ack, so those cases leave Submit by exception rather than through ErrorMessage.
                jResult = Helper.Request(Helper.orderUrl, nvc);
                if (IsAck(jResult))
                {
                    // The server's tracking number replaces the one copied from the old shipment
                    // in reset.
                    Order_ID = jResult.Value<string>("order_id");
                    Epcode = jResult.Value<string>("tracking_number");
                    ServeInvoiceCode = jResult.Value<string>("reference_number");
                }
            }
            // Reached with an id either from the create call just made or from an earlier Submit.
            if (!string.IsNullOrEmpty(Order_ID))
            {
                NameValueCollection nvc = new NameValueCollection();
                // The post call identifies the order by customer id plus the customer invoice code
                // (the engine order number), not by the server order id.
                nvc.Add("customer_id", CustomerID);
                nvc.Add("order_customerinvoicecode", CustomerInvoiceCode);
                jResult = Helper.Request(Helper.PostOrderUrl, nvc);
                if (IsAck(jResult))
                {
                    ErrorMessage = null;
                    IsSubmitted = true;
                    // Hands the result back to the engine order; PostAccountId is later used as
                    // the order id when labels are printed.
                    Source.Logistics = new LogisticsPackage { PostAccountId = Order_ID, TrackingNumber = Epcode };
                    return;
                }
            }
            // jResult here is the last failed reply: the create reply when creation returned a
            // non-true ack, otherwise the post reply.
            ErrorMessage = jResult.Value<string>("message");
        }

        /// <summary>
        /// Compares ack case-insensitively, so true, True or TRUE all count; Helper.GetResult has
        /// already ensured the key exists.
        /// </summary>
        private static bool IsAck(JObject jResult)
        {
            return string.Compare(jResult["ack"].ToString(), "true", true) == 0;
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Backing delegate for the explicit event accessors below; NonSerialized keeps subscribers
        /// out of binary serialisation.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {

            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged only when someone is subscribed; the setters call it after
        /// storing a changed value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 服务器请求
        #region 备注
        private string _remark;
        public string Remark
        {
            get { return _remark; }
            set
            {
                // Each notifying setter in this class follows this pattern and raises a
                // notification only when the value actually changes.
                if (_remark != value)
                {
                    _remark = value;
                    this.OnPropertyChanged("Remark");
                }
            }
        }
        #endregion

        #region 卖家ID
        private string _buyerID;
        /// <summary>
        /// Nothing in this class assigns BuyerID, so the buyerid sent by Submit is whatever the UI
        /// has set, or null.
        /// </summary>
        public string BuyerID
        {
            get { return _buyerID; }
            set
            {
                if (_buyerID != value)
                {
                    _buyerID = value;
                    this.OnPropertyChanged("BuyerID");
                }
            }
        }
        #endregion

        #region 买家详细地址值(必填项)
        //街道地址
        private string _buyerAddress;
        public string BuyerAddress
        {
            get { return _buyerAddress; }
            set
            {
                if (_buyerAddress != value)
                {
                    _buyerAddress = value;
                    this.OnPropertyChanged("BuyerAddress");
                }
            }
        }
        #endregion

        #region 买家手机
        private string _buyerPhone;
        public string BuyerPhone
        {
            get { return _buyerPhone; }
            set
            {
                if (_buyerPhone != value)
                {
                    _buyerPhone = value;
                    this.OnPropertyChanged("BuyerPhone");
                }
            }
        }

        #endregion

        #region 买家城市值
        private string _buyerCity;
        public string BuyerCity
        {
            get { return _buyerCity; }
            set
            {
                if (_buyerCity != value)
                {
                    _buyerCity = value;
                    this.OnPropertyChanged("BuyerCity");
                }
            }
        }
        #endregion

        #region 买家姓名
        private string _buyerName;
        public string BuyerName
        {
            get { return _buyerName; }
            set
            {
                if (_buyerName != value)
                {
                    _buyerName = value;
                    this.OnPropertyChanged("BuyerName");
                }
            }
        }

        #endregion

        #region 邮递编码
        private string _buyerPostCode;
        public string BuyerPostCode
        {
            get { return _buyerPostCode; }
            set
            {
                if (_buyerPostCode != value)
                {
                    _buyerPostCode = value;
                    this.OnPropertyChanged("BuyerPostCode");
                }
            }
        }

        #endregion

        #region 买家的省/州
        private string _buyerState;
        public string BuyerState
        {
            get { return _buyerState; }
            set
            {
                if (_buyerState != value)
                {
                    _buyerState = value;
                    this.OnPropertyChanged("BuyerState");
                }
            }
        }

        #endregion

        #region 买家联系电话
        private string _buyerTelePhone;
        public string BuyerTelePhone
        {
            get { return _buyerTelePhone; }
            set
            {
                if (_buyerTelePhone != value)
                {
                    _buyerTelePhone = value;
                    this.OnPropertyChanged("BuyerTelePhone");
                }
            }
        }

        #endregion

        #region 国家(必填项)
        private Country2 _buyerCountry;
        public Country2 BuyerCountry
        {
            get { return _buyerCountry; }
            set
            {
                // Entries come from Country2Collection.Current, so selecting the same entry again
                // raises no notification.
                if (_buyerCountry != value)
                {
                    _buyerCountry = value;
                    this.OnPropertyChanged("BuyerCountry");
                }
            }
        }

        #endregion

        #region 客户ID
        private string _customerID;
        /// <summary>
        /// Overwritten from the stored credentials on every Submit, so edits made through the UI do
        /// not survive a submit.
        /// </summary>
        public string CustomerID
        {
            get { return _customerID; }
            set
            {
                if (_customerID != value)
                {
                    _customerID = value;
                    this.OnPropertyChanged("CustomerID");
                }
            }
        }
        #endregion

        #region 客户账号ID
        private string _customerUserID;
        public string CustomerUserID
        {
            get { return _customerUserID; }
            set
            {
                if (_customerUserID != value)
                {
                    _customerUserID = value;
                    this.OnPropertyChanged("CustomerUserID");
                }
            }
        }

        #endregion

        #region 原引擎数据
        /// <summary>
        /// The engine order this form edits; set once in the constructor and written back to by
        /// Submit through its Logistics property.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }
        #endregion

        #region 订单列表
        //增加订单列表
        private ObservableCollection<OrderProduct> _containProduct;
        /// <summary>
        /// Bound to the customs-info control; each item becomes one invoice line in the create
        /// request.
        /// </summary>
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return _containProduct; }
            set
            {
                if (_containProduct != value)
                {
                    _containProduct = value;
                    this.OnPropertyChanged("ContainProduct");
                }
            }
        }
        #endregion

        #region 客户发票单号

        /// <summary>
        /// Read-only and taken straight from the engine order number, so both API calls identify
        /// the order the same way.
        /// </summary>
        public string CustomerInvoiceCode
        {
            get
            {
                return Source.Number;
            }
        }
        #endregion

        #region 订单ID(不为空)
        private string _order_ID;
        /// <summary>
        /// Empty until the create call succeeds; a value here is what makes Submit skip creation on
        /// a retry.
        /// </summary>
        public string Order_ID
        {
            get { return _order_ID; }
            set
            {
                if (_order_ID != value)
                {
                    _order_ID = value;
                    this.OnPropertyChanged("Order_ID");
                }
            }
        }

        #endregion

        #region 服务发票单号(不为空)
        private string _serveInvoiceCode;
        /// <summary>
        /// Set from reference_number in the create reply; this class never sends it back to the
        /// server.
        /// </summary>
        public string ServeInvoiceCode
        {
            get { return _serveInvoiceCode; }
            set
            {
                if (_serveInvoiceCode != value)
                {
                    _serveInvoiceCode = value;
                    this.OnPropertyChanged("ServeInvoiceCode");
                }
            }
        }

        #endregion

        #region 用户指定渠道
        private BRADARIOChannel _channel;
        /// <summary>
        /// Required: Submit stops early and the indexer reports an error while this is null; only
        /// its Id is sent, as product_id.
        /// </summary>
        public BRADARIOChannel Channel
        {
            get { return _channel; }
            set
            {
                if (_channel != value)
                {
                    _channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }
        #endregion

        #region 跟踪号
        private string _epcode;
        public string Epcode
        {
            get { return _epcode; }
            set
            {
                if (_epcode != value)
                {
                    _epcode = value;
                    this.OnPropertyChanged("Epcode");
                }
            }
        }

        #endregion

        #region 重量
        /// <summary>
        /// Initialised from the order's declared weight and sent unchanged as weight.
        /// </summary>
        private double _weight;
        public double Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }
        #endregion
        #endregion

        #region 用户界面绑定

        private string _errorMessage;
        /// <summary>
        /// Cleared on a successful post and set to the server message on failure.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is derived from ErrorMessage, so its change is announced
                    // here for bindings to refresh.
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage
        {
            // Whitespace-only messages count as no error.
            get { return !string.IsNullOrWhiteSpace(this.ErrorMessage); }
        }

        private bool _isSubmitted;
        /// <summary>
        /// Set only after the post call acknowledges; Submit never sets it back to false.
        /// </summary>
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }
        #endregion

        #region IDataErrorInfo

        public string Error
        {
            // No object-level error is reported; validation is per column only.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                var str = string.Empty;
                // Only the Channel column is validated; every other column returns an empty
                // string, meaning valid.
                if (columnName == "Channel" && this.Channel == null)
                {
                    return Resources.InvoiceChannel;
                }

                return str;
            }
        }

        #endregion
    }
}
