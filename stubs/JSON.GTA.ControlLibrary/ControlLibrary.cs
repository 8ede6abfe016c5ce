// Stand-in for the host program's control library (JSON.GTA.ControlLibrary), which can't be had:
// only the types and members the plug-in uses, with just enough behaviour for it to run.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public enum LogisticsCompany
    {
        BRADARIO
    }

    // The host's store of each logistics account: [customer_userid, customer_id, username, ...].
    public static class LogisticsClientHelper
    {
        private static readonly Dictionary<LogisticsCompany, string[]> saved = new Dictionary<LogisticsCompany, string[]>();

        public static string[] Read(LogisticsCompany company)
        {
            lock (saved)
            {
                string[] datas;
                return saved.TryGetValue(company, out datas) ? datas : null;
            }
        }

        public static void Save(LogisticsCompany company, string[] datas)
        {
            lock (saved)
            {
                saved[company] = datas;
            }
        }
    }

    public class BaseWindow : Window
    {
        public bool IsShowProgressBar { get; set; }
    }

    public class ImageButton : Button
    {
        public ImageButton()
        {
            Content = "×";
        }
    }

    public static class MessageBoxHelper
    {
        public static bool Confirm(string message)
        {
            return MessageBox.Show(message, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public static void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }
    }
}
