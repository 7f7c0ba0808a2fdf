using System.Windows;
using System.Windows.Controls;
using DaldaNex.Helper;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// 网络及服务器：HTTP 代理，业务服务器与消息服务器的地址
    /// </summary>
    public partial class NetworkAndServerPage : Page
    {
        public NetworkAndServerPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            proxyText.Text = ConfigManager.http_request_proxy_ip;
            httpHostText.Text = ConfigManager.HttpServerHost;
            httpPortText.Text = ConfigManager.HttpServerPort;
            imServerText.Text = ConfigManager.IMServer;
            imPortText.Text = ConfigManager.IMPort.ToString();
            conferenceDomainText.Text = ConfigManager.ConferenceDomain;
        }

        /// <summary>
        /// Requests whose URL is built from ECUrl when they are sent use the new values at once; the
        /// request classes that keep their URLs from start-up, and the message server, at the next start.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int imPort;
            if (!int.TryParse(imPortText.Text.Trim(), out imPort))
            {
                MyMessageBox.Show("消息端口必须是数字，请重新输入！", "", "");
                return;
            }
            ConfigManager.http_request_proxy_ip = proxyText.Text.Trim();
            ConfigManager.HttpServerHost = httpHostText.Text.Trim();
            ConfigManager.HttpServerPort = httpPortText.Text.Trim();
            ConfigManager.IMServer = imServerText.Text.Trim();
            ConfigManager.IMPort = imPort;
            ConfigManager.ConferenceDomain = conferenceDomainText.Text.Trim();
            MyMessageBox.Show("设置已保存。", "", "");
        }
    }
}
