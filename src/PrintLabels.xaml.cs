/*
 * Window that lets the user choose a label format and opens the carrier's label page for a set of
 * order ids. Its view model starts loading the available label types from the server as soon as it
 * is created. Build_Click combines the chosen type with the comma-joined ids into the print URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.BRADARIO;
using System.ComponentModel;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using JSON.GTA.Logistics.BRADARIO.Properties;

namespace JSON.GTA.Logistics.BRADARIO
{
    /// <summary>
    /// PrintLabels.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        private string[] printIds;
        private PrintLabelViewModel _viewModel;

        public PrintLabels(string[] orderIds)
        {
            InitializeComponent();
            // Kept until the print button is pressed; these are the server order ids taken from
            // the packages' PostAccountId.
            printIds = orderIds;
            // Constructing the view model starts the label-type download, which later fills
            // PrintLabelTypes.
            DataContext = _viewModel=new PrintLabelViewModel();
        }
        //打印按钮事件
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            PrintLabelType type = labelSize.SelectedItem as PrintLabelType;
            // Nothing happens until a label type is selected.
            if (type == null)
                return;
            // Ids are joined with commas: A1 and B2 become A1,B2 in order_id.
            _viewModel.Print(type, string.Join(",", printIds));
            // Closes the window as successful right after the page is opened.
            DialogResult = true;
        }
        //打印类
        class PrintLabelViewModel : INotifyPropertyChanged
        {
            //私有实体订阅者
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            //属性变动
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            private bool _isWaiting;
            private PrintLabelType[] _printLabelTypes;
            //打印构造函数
            public PrintLabelViewModel()
            {
                // Runs GetPrintLabelTypes through ThreadProxy with no callback; its results arrive
                // only through the PrintLabelTypes notification.
                ThreadProxy.Execute(GetPrintLabelTypes, null, null);
            }
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public PrintLabelType[] PrintLabelTypes
            {
                get { return _printLabelTypes; }
                set
                {
                    if (_printLabelTypes != value)
                    {
                        _printLabelTypes = value;
                        OnPropertyChanged("PrintLabelTypes");
                    }
                }
            }
            public void GetPrintLabelTypes()
            {
                // IsWaiting is true only during the download, and the finally block clears it even
                // when the request or parsing throws.
                this.IsWaiting = true;
                List<PrintLabelType> list = new List<PrintLabelType>();
                try
                {
                    JArray jRes = JArray.Parse(Helper.DownloadResponse(Helper.PrintLabelTypeUrl));
                    for (int i = 0; i < jRes.Count; i++)
                    {
                        PrintLabelType type = new PrintLabelType();
                        // Each array element supplies the display name, the format path and the
                        // print type.
                        type.DisplayName = jRes[i].Value<string>("format_name");
                        type.Format = jRes[i].Value<string>("format_path");
                        type.PrintType = jRes[i].Value<string>("print_type");
                        list.Add(type);
                    }
                }
                finally
                {
                    this.IsWaiting = false;
                }
                // Reached only when download and parsing succeed; on failure PrintLabelTypes keeps
                // its previous value.
                this.PrintLabelTypes = list.ToArray();
            }
   
            public void Print(PrintLabelType label, string orders)
            {
                string format = label.Format;
                string FormatStr = "";
                // A blank format drops the Format parameter entirely.
                if (!string.IsNullOrWhiteSpace(format))
                {
                    FormatStr = string.Format("Format={0}&", format);
                }
                // Placeholder 2 comes before 1, so the URL reads
                // printUrl?Format=F&PrintType=P&order_id=IDS, or printUrl?PrintType=P&order_id=IDS
                // without a format.
                WebUtility.OpenUrl(string.Format("{0}?{2}PrintType={1}&order_id={3}", Helper.printUrl, label.PrintType, FormatStr, orders));
     
            }
        }
        //打印类型
        class PrintLabelType
        {
            public string Format { get; set; }
            public string PrintType { get; set; }
            public string DisplayName { get; set; }
            public string Type { get; set; }
        }
    }
}
