/*
 * Dialog that checks a user name and password against the carrier's auth endpoint and stores the
 * returned customer ids for later API calls. Login_Click validates the fields and hands the
 * request to ThreadProxy, and loginCallback then either closes the dialog with DialogResult true
 * or shows the error. The static Login opens the dialog on the UI thread and reports whether it
 * succeeded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.BRADARIO;
using JSON.GTA.Logistics.BRADARIO.Properties;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using JSON.GTA.Utilities;
namespace JSON.GTA.Logistics.BRADARIO
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            string[] cusIdToken = new CusIdAndToken().CusIdToken;
            if (cusIdToken != null && cusIdToken.Length >= 3)
            {
                // Pre-fills the user name that a previous login saved at index 2.
                userId.Text = cusIdToken[2];
            }
            // Focus goes to the first empty field.
            if (string.IsNullOrWhiteSpace(userId.Text))
            {
                userId.Focus();
            }
            else if (string.IsNullOrWhiteSpace(userPassword.Password))
            {
                userPassword.Focus();
            }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(userId.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserIdNotNull);
                return;
            }
            if (string.IsNullOrWhiteSpace(userPassword.Password))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserPasswordNotNull);
                return;
            }
            IsShowProgressBar = true;
            // The request runs through ThreadProxy, and its outcome, including any exception from
            // login, arrives in loginCallback.
            ThreadProxy.Execute<string, string>(login, userId.Text, userPassword.Password, loginCallback, null);
        }
        //登录回调
        private void loginCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                // The progress bar is cleared only on error; on success the dialog closes instead.
                IsShowProgressBar = false;
                return;
            }
            this.DialogResult = true;
            
        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userPassword"></param>
        private void login(string userName, string userPassword)
        {

            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("username", userName);
            nvc.Add("password", userPassword);
            JObject jResult = Helper.Request(Helper.authAccountUrl, nvc);
            // Same case-insensitive ack test as BRADARIOOrder.IsAck; any other value becomes a
            // LoginError exception, which loginCallback shows.
            if (string.Compare(jResult["ack"].ToString(), "true", true) == 0)
            {
                // The saved layout is customer_userid, customer_id, user name, then a fourth entry
                // carried over from the previous save when one exists, or an empty string
                // otherwise.
                string[] strData = LogisticsClientHelper.Read(LogisticsCompany.BRADARIO);
                if (strData != null && strData.Length > 3)
                {
                    LogisticsClientHelper.Save(LogisticsCompany.BRADARIO, new string[] { jResult["customer_userid"].ToString(), jResult["customer_id"].ToString(), userName, strData[3] });
                }
                else
                    LogisticsClientHelper.Save(LogisticsCompany.BRADARIO, new string[] { jResult["customer_userid"].ToString(), jResult["customer_id"].ToString(), userName, "" });
                return;
            }
            else
            {
                throw new Exception(Properties.Resources.LoginError);
            }
        }
        /// <summary>
        ///界面显示登录窗口
        /// </summary>
        /// <returns></returns>
        public static bool Login()
        {
            // Off the UI thread it re-invokes itself through the dispatcher, so the window is
            // always created on the UI thread; the blocking Invoke returns its bool.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                return new LoginWindow().ShowDialog() == true;
            }
            else
                //Invoke方法用于在拥有此控件的基础窗口句柄的线程上执行指定的委托
                //Dispatcher：获取与此 DispatcherObject 关联的 Dispatcher
                return (bool)Application.Current.Dispatcher.Invoke(
                    new Func<bool>(() => Login()));
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
