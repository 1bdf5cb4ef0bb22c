/*
 * Shows the knowledge-base FAQ list, which it reads from the DataSet supplied as the control's
 * DataContext. When the list is empty on load, a scanning message is shown and a BackgroundWorker
 * fetches FAQ JSON from the server. On completion, the JSON is parsed into the DataSet and saved
 * to file, or the no-internet panel is shown if nothing came back. The worker and the completion
 * handler share the result through the json_string field.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using General;
using static General.Util;
namespace FendeTia.UserControls
{
    /// <summary>
    /// Interaction logic for Tab_KnowledgeBase.xaml
    /// </summary>
    public partial class Tab_KnowledgeBase : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        DataSet m_dataset_InFaq;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        string json_string = "";
        public Tab_KnowledgeBase()
        {
            InitializeComponent();
        }
        #region Event handler
        private void UC_Tab_KnowledgeBase_Loaded(object sender, RoutedEventArgs e)
        {
            General.Helpers.Log("Loaded Knowledge Base tab.");
            // Must run before lv_faq_Loaded, which reads m_dataset_InFaq without a null check.
            m_dataset_InFaq = (DataSet)this.DataContext;
        }
        
        private void lv_faq_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-empty list is already loaded, so only the layout is refreshed and no server
            // query is made.
            if (m_dataset_InFaq.FaqLst.Count > 0)
            {
                lv_faq.UpdateLayout();
                if (uxNoInternetGrid.IsVisible)
                {
                    uxNoInternetGrid.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                (Window.GetWindow(this) as MainWindow).ShowMessageBox("test", MainWindow.MessageType.Scanning, true);
                
                // DoWork runs off the UI thread. RunWorkerCompleted returns to the thread that
                // started the worker, so it can touch controls.
                BackgroundWorker bw_Query;
                bw_Query = new BackgroundWorker();
                bw_Query.DoWork += new DoWorkEventHandler(Bw_Query_DoWork);
                bw_Query.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Bw_Query_RunWorkerCompleted);
                bw_Query.RunWorkerAsync();
            }
        }
        #endregion
        
        /// <summary>
        /// Treats an empty json_string as a failed query: the no-internet grid is shown and the
        /// scanning message is cleared.
        /// </summary>
        private void Bw_Query_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (string.IsNullOrEmpty(json_string))
            {
                uxNoInternetGrid.Visibility = Visibility.Visible;
                // The control may no longer be in a window when the worker finishes, so GetWindow
                // can return null.
                if ((Window.GetWindow(this) as MainWindow) != null)
                {
                    (Window.GetWindow(this) as MainWindow).ShowMessageBox("test", MainWindow.MessageType.Scanning, false);
                }
            }
            else
            {
                // Parses the fetched JSON into the FAQ list with an empty second argument, then
                // writes the resulting list to file.
                m_dataset_InFaq.GetFaqListFromServer(json_string, string.Empty);
                m_dataset_InFaq.SaveFaqLstToFile(m_dataset_InFaq.FaqLst.ToList());
                lv_faq.UpdateLayout();
                if ((Window.GetWindow(this) as MainWindow) != null)
                {
                    (Window.GetWindow(this) as MainWindow).ShowMessageBox("test", MainWindow.MessageType.Scanning, false);
                    if (uxNoInternetGrid.Visibility == Visibility.Visible)
                    { 
                        uxNoInternetGrid.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private void Bw_Query_DoWork(object sender, DoWorkEventArgs e)
        {
            // Writes the shared field from the worker thread; it is only read after completion.
            // The query uses the product name "common", the UI language and an empty keyword.
            json_string = QueryServer("common", m_dataset_InFaq.UiLanguage, "");
        }
        # region Utility functions
        /// <summary>
        /// Serializes the three arguments into the request's JSON body and posts them. It returns
        /// the response body, or "" on any exception, an empty body or a literal "false" response.
        /// </summary>
        public static string QueryServer(string product_name, string lang, string keyword)
        {
            string str_result = "";

            var request_data = new
            {
                product_name,
                lang,
                keyword
            };

            var apiRequest = new ApiRequest(null);
            apiRequest.AwsApiGatewayRequest.JsonData = Newtonsoft.Json.JsonConvert.SerializeObject(request_data);

            try
            {
                using (var respstream = apiRequest.GetPostResponse(product_name, lang, keyword).GetResponseStream())
                {
                    if (respstream != null)
                    {
                        using (var streamReader = new System.IO.StreamReader(respstream))
                        {
                            str_result = streamReader.ReadToEnd();
                        }
                    }
                }

                if (!string.IsNullOrEmpty(str_result) && str_result != "false")
                    return str_result;
                else
                    return "";

            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion
        

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Each such button stores its target in Tag, and the target is opened through the
            // shell.
            System.Diagnostics.Process.Start((sender as Button).Tag.ToString());
        }

        /// <summary>
        /// Picks a FAQ page by UI language, using "tw", "cn" or a default page; launch errors are
        /// swallowed.
        /// </summary>
        private void btn_faq_link_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (m_dataset_InFaq.UiLanguage)
                {
                    case "tw":
                        System.Diagnostics.Process.Start("https://tw.vendor.example/faq");
                        break;
                    case "cn":
                        System.Diagnostics.Process.Start("https://cn.vendor.example/faq");
                        break;
                    default:
                        System.Diagnostics.Process.Start("https://www.vendor.example/faq");
                        break;
                }

            }
            catch
            {

            }
        }
    }
}
