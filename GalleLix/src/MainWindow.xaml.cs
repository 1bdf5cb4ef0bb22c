/*
 * Runs a single-instance update agent that stays hidden while it checks for updates, then either
 * upgrades the main application or hands off to other programs and exits. On load it builds a
 * DataSet, checks for new versions and picks a path. With the self-update argument, or the user's
 * OK in the prompt, it downloads the new package, checks its CRC, unzips it, copies the current
 * install to a temp updater folder and starts the updater from there. Otherwise it saves pending
 * hotfixes and launches the hotfix manager, or else launches the notification program. The
 * branches finish by calling EndThisInstance, and IsDoingSelfUpgrade stops the load handler from
 * ending the instance while an asynchronous download is still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;
using System.Net;
using System.IO;
using System.Windows.Interop;
using General;
using Microsoft.Win32;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows.Media;




namespace GalleLix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variable declaration
        public enum MessageReturnType
        {
            Ok,
            Later,
            Stop
        }

        public enum MessageType
        {
            Ok,
            OkAndLater,
            Scanning
        }

        private DataSet mDataSet = null;
        private Driver m_pelravelLiveUpdate = null;
        private string m_sFullPathOfTempFolder_Root = null;
        private string m_sFullPathOftempFolder_CurrentDrv = null;      //the folder of new version of PELRAVEL Help Desk
        private bool IsDownloading = false;
        private bool IsDoingSelfUpgrade = false;

        private String[] m_saArgus = null;
        IntPtr m_NoticeHandle = IntPtr.Zero;
        #endregion

        public MainWindow()
        {
            // The language dictionary is swapped in before InitializeComponent, so resources that
            // the XAML looks up while loading come from the chosen language file.
            ChangeToSelectedLanguage(MultiLang.GetCurrentUILanguageResourceName());

            InitializeComponent();

            SizeChange();

            // The arguments are kept for the load handler, which searches them for the self-update
            // switch. Element 0 is the program path.
            m_saArgus = System.Environment.GetCommandLineArgs();

            // A second instance ends itself from the constructor and returns before the
            // preference-change and mouse handlers are attached.
            if (Helpers.IsAlreadyRunning)
            {
                Helpers.Log("The Update Agent is already running.");
                EndThisInstance();
                return;
            }

            // Get the notification while system screen resolution changed.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;

            uxMainGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(uxMainGrid_MouseLeftButtonDown);
            btn_min.Click += new RoutedEventHandler(btn_min_Click);
        }

        private void btn_min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void uxMainGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            try
            {
                // DragMove throws when the left button is no longer pressed. The empty catch keeps
                // such a click from crashing the window.
                this.DragMove();
            }
            catch { }
        }

        private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            SizeChange();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // PresentationSource is null until the window has an HWND, so the hook is added here
            // rather than in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        private void RemoveHook()
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // The null check covers EndThisInstance running from the constructor, before any
            // window handle exists.
            if (null == source) return;
            source.RemoveHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only the control message is examined, and its wParam selects ACK or BUSY. Both are
            // only logged, and handled is left false, so WPF still processes every message
            // normally.
            if (msg == Constants.__WM_PELRAVEL_CONTROL_MESSAGE__)
            {
                if (Constants.__WM_HELPDESK_ACK__ == wParam.ToInt32())
                {
                    Helpers.Log("Received windows message WM_HELPDESK_ACK.");
                    
                }
                else if (Constants.__WM_HELPDESK_BUSY__ == wParam.ToInt32())
                {
                    Helpers.Log("Received windows message WM_HELPDESK_BUSY.");
                   
                }
            }

            return IntPtr.Zero;
        }

        private void GalleLix_Loaded(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Loaded Update Agent.");
            // The window stays hidden during the checks. Only the OK branch of the upgrade prompt
            // makes it visible again.
            this.Hide();

            mDataSet = new DataSet();


            if (false == mDataSet.IsPelravelProduct)
            {
                System.Windows.MessageBox.Show("The PELRAVEL Help Desk is only for PELRAVEL product.");
                EndThisInstance();
                return;
            }

            try
            {
                int ddays = (DateTime.UtcNow - mDataSet.ConfigSetting.GetLastUpdateDatetime()).Days;
            }
            catch (Exception exc)
            {
                Helpers.Log(exc.Message);
            }

            Helpers.Log("Checking for updates.");
            mDataSet.CheckForDriverAndAppUpdates("");
            // A null result is treated as meaning no newer version of the main application, and
            // that null decides the branches below.
            m_pelravelLiveUpdate = mDataSet.GetNewVersionOfHelpDesk();

            // The switch is compared, ignoring case, against every argument. In this mode there is
            // no prompt and no hotfix or notice step. If no new version is found, control falls
            // through to the end and the instance closes.
            if (m_saArgus.Any(x => x.Equals(Constants.__ARGUMENT_SELF_UPDATE__, StringComparison.OrdinalIgnoreCase)))
            {
                Helpers.Log("Trying to update new version of PELRAVEL Help Desk.");
                if (m_pelravelLiveUpdate != null)
                    this.StartProgress();
            }
            else
            {
                MessageReturnType mrt;
                if (m_pelravelLiveUpdate != null)
                {
                    Helpers.Log("Exists new version of PELRAVEL Help Desk.");
                    // Stop is only a starting value; the dialog's result replaces it.
                    mrt = MessageReturnType.Stop;

                    MessageBoxWindow mb = new MessageBoxWindow();
                    // The prompt text is the Agent_Content entry of the first merged dictionary,
                    // normally the language file that ChangeToSelectedLanguage inserted at index
                    // 0. It is passed as the title, and the body is empty.
                    mb.ShowMessageBox(System.Windows.Application.Current.Resources.MergedDictionaries[0]["Agent_Content"].ToString(), "", MessageType.OkAndLater, false);
                    mb.ShowDialog();
                    mrt = mb.messageType;

                    mb = null;

                    // Anything but Ok counts as Later, including Stop when the dialog closes
                    // without a button. The offered version is recorded and removed from the
                    // pending list, so the hotfix step below runs without it.
                    if (mrt == MessageReturnType.Ok)
                    {
                        this.Visibility = Visibility.Visible;
                        this.StartProgress();
                        return;
                    }
                    else
                    {
                        mDataSet.SetRegOfNewHelpDesk(m_pelravelLiveUpdate.DisplayVersion);
                        mDataSet.DrvLst_NeedToBeUpdated.Remove(m_pelravelLiveUpdate);

                    }

                }
                else
                {
                    mDataSet.SetRegOfNewHelpDesk("");
                }

                
                #region Check for hotfix updates
                Helpers.Log("Checking for hotfix updates.");
                mDataSet.CheckForHotfixUpdates();

                // A null list and an empty list are treated alike, as no hotfixes. When hotfixes
                // exist they take precedence over the notice, and the instance ends right after
                // the manager is started.
                if (mDataSet.HotfixLst_NeedToBeUpdated != null && mDataSet.HotfixLst_NeedToBeUpdated.Count > 0)
                {
                    Helpers.Log("Exists Hotfix updates, save them to file and launch Hotfix Manager to install them.");

                    mDataSet.SaveNewHotfixToFile(mDataSet.HotfixLst_NeedToBeUpdated.ToList<Driver>());
                    // StartNewProcess only starts a thread that does the launch. That thread is a
                    // foreground thread by default, so it can finish the launch while
                    // EndThisInstance shuts down.
                    StartNewProcess(Constants.__FN_EXE_PELRAVEL_HOTFIX_MANAGER__, "");

                    EndThisInstance();
                    return;
                }


                #endregion

                #region Launch notification window
                Helpers.Log("Execute Notification window.");
                StartNewProcess(Constants.__FN_EXE_PELRAVEL_NOTICE__, "");

                #endregion
            }
            // During a self-upgrade the download callbacks end the instance instead, so returning
            // here keeps the download alive.
            if (IsDoingSelfUpgrade == false)
                EndThisInstance();
        }
        #region Download file thread

        private void StartProgress()
        {
            IsDoingSelfUpgrade = true;
            Helpers.Log("Start process self-upgrade.");

            // The temp root is chosen from the package size. A null or empty result ends the
            // instance without downloading.
            this.m_sFullPathOfTempFolder_Root = SysInfo.GetTempFolderPath(m_pelravelLiveUpdate.SizeInt);
            if (!String.IsNullOrEmpty(this.m_sFullPathOfTempFolder_Root))
            {
                this.m_sFullPathOftempFolder_CurrentDrv = FileProcess.CombinePath(this.m_sFullPathOfTempFolder_Root, m_pelravelLiveUpdate.Name); //C:\MSE\Temp\FendeTia_1.0.1505.0

                string sFullPath_File = FileProcess.CombinePath(this.m_sFullPathOftempFolder_CurrentDrv, m_pelravelLiveUpdate.File);

                // A package that is already present skips the download. It still passes through
                // the CRC check in ProcessAfterDownloadCompleted, so a corrupt leftover is deleted
                // rather than installed.
                if (Directory.Exists(this.m_sFullPathOftempFolder_CurrentDrv) && File.Exists(sFullPath_File))
                {
                    Helpers.Log("The new version of PELRAVEL Help Desk file already exists.");

                    ProcessAfterDownloadCompleted();
                    return;
                }

                // The progress bar moves to 20 before the download, 60 after it completes and 80
                // after unzipping.
                this.progessbar_item.Value = 20;
                this.Refresh();

                using (WebClient client = new WebClient())
                {
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                    // The download goes through the system proxy and authenticates with the
                    // current user's default network credentials.
                    IWebProxy proxy = System.Net.WebRequest.GetSystemWebProxy();
                    proxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    client.Proxy = proxy;

                    IsDownloading = true;

                    // CreateTempFolder replaces the folder path computed above. An empty result
                    // ends the instance.
                    this.m_sFullPathOftempFolder_CurrentDrv = FileProcess.CreateTempFolder(m_pelravelLiveUpdate, this.m_sFullPathOfTempFolder_Root);
                    if (!String.IsNullOrEmpty(this.m_sFullPathOftempFolder_CurrentDrv))
                    {
                        try
                        {
                            Helpers.Log("Downloading new version of PELRAVEL Help Desk.");
                            m_pelravelLiveUpdate.CurrentStatus = Driver.ProcessStatus.DOWNLOADING;
                            // DownloadFileAsync returns at once, and the result arrives in
                            // client_DownloadFileCompleted. The catches see only errors raised
                            // while starting, such as a malformed Link rejected by the Uri
                            // constructor. Transfer errors arrive later through e.Error.
                            client.DownloadFileAsync(new System.Uri(m_pelravelLiveUpdate.Link), FileProcess.CombinePath(this.m_sFullPathOftempFolder_CurrentDrv, m_pelravelLiveUpdate.File));
                        }
                        catch (WebException exc)
                        {
                            Helpers.Log("[ERROR]: Failed to download. " + exc.Message);
                            Helpers.ShowDebug(exc.Message, false);
                            IsDownloading = false;
                            this.EndThisInstance();
                        }
                        catch (Exception exc)
                        {
                            Helpers.Log("[ERROR]: Failed to download. " + exc.Message);
                            Helpers.ShowDebug(exc.Message, false);
                            IsDownloading = false;
                            this.EndThisInstance();
                        }
                    }
                    else
                    { this.EndThisInstance(); }
                }
            }
            else
            { this.EndThisInstance(); }
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsDownloading = false;

            // Cancellation resets the status to ready for download, while an error marks the
            // package as failed. Both end the instance without touching the file.
            if (e.Cancelled)
            {
                Helpers.Log("User canceled downloading progress.");
                m_pelravelLiveUpdate.CurrentStatus = Driver.ProcessStatus.READY_FOR_DOWNLOAD;
                this.EndThisInstance();
                return;
            }
            else if (e.Error != null)
            {
                // The update host name is replaced with a generic phrase before the message is
                // logged or shown.
                Helpers.Log("Downloading file failed with error: " + e.Error.Message.Replace("update.vendor.example", "update server"));
                Helpers.ShowDebug(e.Error.Message.Replace("update.vendor.example", "update server"), false);
                m_pelravelLiveUpdate.CurrentStatus = Driver.ProcessStatus.DOWNLOADED_FAILED;
                this.EndThisInstance();
                return;
            }

            Helpers.Log("Download completed.");
            m_pelravelLiveUpdate.CurrentStatus = Driver.ProcessStatus.DOWNLOADED;

            this.progessbar_item.Value = 60;
            this.Refresh();

            this.ProcessAfterDownloadCompleted();
        }

        private void ProcessAfterDownloadCompleted()
        {
            IsDownloading = false;

            // The status is set here as well because StartProgress also calls this method directly
            // when the file already exists, without going through the completion handler.
            m_pelravelLiveUpdate.CurrentStatus = Driver.ProcessStatus.DOWNLOADED;

            // On a CRC mismatch the package folder is deleted, the update is skipped and the
            // instance ends.
            if (FileProcess.IsCrc32Match(FileProcess.CombinePath(this.m_sFullPathOftempFolder_CurrentDrv, m_pelravelLiveUpdate.File), m_pelravelLiveUpdate.Crc) == false)
            {
                Helpers.Log("Download file has wrong CRC, delete it.");
                FileProcess.DeleteFolder(m_pelravelLiveUpdate, this.m_sFullPathOfTempFolder_Root, this.m_sFullPathOftempFolder_CurrentDrv);
            }
            else
            {
                FileProcess.Unzip(m_pelravelLiveUpdate, this.m_sFullPathOfTempFolder_Root);

                this.progessbar_item.Value = 80;
                this.Refresh();

                // Unzip reports success through CurrentStatus. Any status other than UNZIPPED
                // skips the updater launch.
                if (m_pelravelLiveUpdate.CurrentStatus == Driver.ProcessStatus.UNZIPPED)
                {
                    Helpers.Log("Copy current version of PELRAVEL Help Desk to temp folder.");
                    // The running install directory is copied into the temp updater folder, so the
                    // updater runs from that copy rather than from the install directory.
                    FileProcess.DirectoryCopy(AppDomain.CurrentDomain.BaseDirectory, FileProcess.CombinePath(this.m_sFullPathOfTempFolder_Root, Constants.__FOLDER_TEMP_UPDATER__), false);

                    try
                    {
                        Helpers.Log("Launch Updater from temp folder.");
                        // The updater gets one argument: the package folder under the temp root,
                        // wrapped in quotes so a path with spaces stays one argument. Launch
                        // errors are logged, and the instance still ends.
                        System.Diagnostics.Process.Start(FileProcess.CombinePath(FileProcess.CombinePath(this.m_sFullPathOfTempFolder_Root, Constants.__FOLDER_TEMP_UPDATER__), 
                            Constants.__FN_EXE_PELRAVEL_UPDATER__ + ".exe"), "\"" + FileProcess.CombinePath(m_sFullPathOfTempFolder_Root, m_pelravelLiveUpdate.Name) + "\"");
                    }

                    catch (Exception exc)
                    {
                        Helpers.Log("[ERROR]: Failed to launch Updater from temp folder.");
                        Helpers.ShowDebug(exc.Message, false);
                    }
                }
            }
            this.EndThisInstance();
        }
        #endregion

        private void StartNewProcess(string filename, string argu)
        {
            ThreadStart start = delegate()
            {
                try
                {
                    Process myProcess = new Process();
                    // Callers pass the program name without an extension, and ".exe" is appended
                    // here.
                    myProcess.StartInfo.FileName = filename + ".exe";
                    myProcess.StartInfo.UseShellExecute = false;
                    myProcess.StartInfo.RedirectStandardOutput = false;
                    myProcess.StartInfo.Arguments = argu;
                    myProcess.EnableRaisingEvents = true;
                    myProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    myProcess.Exited += new EventHandler(myProcess_Exited);

                    Helpers.Log("Launch " + filename + ".exe " + argu);
                    myProcess.Start();

                    // The process handle is kept only for the notification program.
                    if (filename.Equals(Constants.__FN_EXE_PELRAVEL_NOTICE__))
                    {
                        this.m_NoticeHandle = myProcess.Handle;
                    }

                }
                catch (Exception e)
                {
                    Helpers.Log("[ERROR]: Failed to launch " + filename + ".exe! " + e.Message);
                    Helpers.ShowDebug("Failed to launch " + filename + ".exe! " + e.Message, false);
                }
            };

            // The launch runs on a new thread, so this method returns before the process starts.
            // Launch errors are logged only on that thread.
            new Thread(start).Start();

            // This message appears as soon as the thread starts, whether or not the launch later
            // succeeds.
            Helpers.ShowDebug("Launch " + filename + ".exe", false);
        }

        void myProcess_Exited(object sender, EventArgs e)
        {
        }


        private void EndThisInstance()
        {
            // The hook is removed before the window closes, and then the application shuts down.
            // Failures are logged and shown rather than thrown, so callers in the constructor, the
            // load handler and the download callbacks never see an exception from here.
            try
            {
                Helpers.Log("Terminated.");
                RemoveHook();
                this.Close();
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                Helpers.Log("[ERROR]: Terminating this instance failed. " + e.Message);
                Helpers.ShowDebug(e.Message, false);
            }
        }

      
        #region Language

        private void ChangeToSelectedLanguage(string LanguageResourceName)
        {
            ResourceDictionary resource = new ResourceDictionary();

            try
            {
                // Setting Source loads the file at once. If it throws, the existing first
                // dictionary is left untouched. On success the old first dictionary is emptied and
                // the new one is inserted ahead of it, so index 0 holds the new language.
                resource.Source = new Uri("Language/" + LanguageResourceName + ".xaml", UriKind.Relative);
                System.Windows.Application.Current.Resources.MergedDictionaries[0].Clear();
                System.Windows.Application.Current.Resources.MergedDictionaries.Insert(0, resource);
            }
            catch { }
        }

        #endregion

        private void SizeChange()
        {
            double ScreenPhyWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            double ScreenPhyHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            double ScreenLogWidth = SystemParameters.PrimaryScreenWidth;
            double ScreenLogHeight = SystemParameters.PrimaryScreenHeight;
            double RatioX = ScreenPhyWidth / ScreenLogWidth;
            double RatioY = ScreenPhyHeight / ScreenLogHeight;
            // Scales a 658 by 353 design for a 1920 by 1080 screen to the primary screen, then
            // divides by the physical-to-logical ratio to get WPF units. Example: a 3840 by 2160
            // screen at 200% reports a logical size of 1920 by 1080, so both ratios are 2 and
            // Width = 658 * 2 / 2 = 658, Height = 353.
            this.Width = 658 * (ScreenPhyWidth / 1920) / RatioX;
            this.Height = 353 * (ScreenPhyHeight / 1080) / RatioY;
        }

   
    }
}
