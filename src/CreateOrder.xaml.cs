/*
 * A dialog wraps each host order in a BRADARIOOrder, loads the channel list on a worker thread
 * through ThreadProxy, and fills Channels when the callback comes back. Submit sends every order
 * not yet submitted, again off the UI thread. Its callback either shows the error or, once every
 * order reports IsSubmitted, closes the dialog with DialogResult true. ShowDialog runs
 * Helper.Verification first and returns false without opening the window when that fails.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.BRADARIO
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// The worker thread writes this array, and only channelsCallback reads it after the worker
        /// has finished.
        /// </summary>
        private BRADARIOChannel[] channels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas)
        {
            Orders = datas.Select(p => new BRADARIOOrder(p)).ToArray();
            Channels = new ObservableCollection<BRADARIOChannel>();
            InitializeComponent();
            IsShowProgressBar = true;
            ThreadProxy.Execute(() => channels = BRADARIOChannel.GetChannels(), channelsCallback, null);
        }

        public BRADARIOOrder[] Orders { get; private set; }

        public ObservableCollection<BRADARIOChannel> Channels { get; private set; }

        /// <summary>
        /// 验证账号后显示创建订单窗口，订单全部创建后返回true
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (!Helper.Verification())
                return false;
            // ShowDialog returns a nullable bool, so closing the window any other way than through
            // DialogResult true counts as false.
            return new CreateOrder(datas).ShowDialog() == true;
        }
        //渠道回调
        private void channelsCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // Items are added in the callback rather than in the worker, so the bound collection
            // only changes on the UI thread.
            foreach (BRADARIOChannel channel in channels)
                Channels.Add(channel);
        }
        //提交按钮事件
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            IsShowProgressBar = true;
            ThreadProxy.Execute(submit, submitCallback, null);
        }

        private void submit()
        {
            // Orders already submitted are skipped, so pressing Submit again after a failure sends
            // only the orders that are still open.
            foreach (BRADARIOOrder order in Orders.Where(p => !p.IsSubmitted))
                order.Submit();
        }
        //提交回调
        private void submitCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            else if (Orders.All(p => p.IsSubmitted))
                DialogResult = true;
        }
    }
}
