/*
 * Builds a plain-text system report for a WPF tab, then either saves it to a file the user picks
 * or sends it to a remote endpoint. Both paths run exportInfo on a BackgroundWorker. The export
 * path passes true and leaves out MAC addresses. The send path passes false and wraps the report,
 * a token and the product serial number as JSON, then gzips, Base64-encodes and posts it. Report
 * data comes from the bound DataSet, the registry, WMI, a hardware-monitor library and the console
 * output of powercfg and slmgr.vbs.
 */
using General;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FendeTia.UserControls
{
  /// <summary>
  /// Tab_SystemInfo.xaml 的互動邏輯
  /// </summary>
  public partial class Tab_SystemInfo : UserControl
  {
    /// <summary>
    /// Result of the last send. The send worker thread writes it and bw_send_RunWorkerCompleted
    /// reads it afterwards on the UI thread. It is reset to false at the start of each send.
    /// </summary>
    bool sendSucc = false;
    /// <summary>
    /// UI language resource name, read once in the constructor. The privacy-policy handler chooses
    /// its page from it.
    /// </summary>
    string m_sCurrentLang = "";
    /// <summary>
    /// Set from DataContext in the Loaded handler and null until then. Export and send both read
    /// it, so they rely on Loaded having run.
    /// </summary>
    General.DataSet m_dataset_InSettings;
    /// <summary>
    /// Owner window that parents and positions the call-center dialogs.
    /// </summary>
    Window mainwindow;

    public Tab_SystemInfo(Window win)
    {
      mainwindow = win;

      InitializeComponent();

      // get language resource that user is using
      m_sCurrentLang = MultiLang.GetCurrentUILanguageResourceName();
    }

    private void UC_Tab_SystemInfo_Loaded(object sender, RoutedEventArgs e)
    {
      Helpers.Log("Loaded SystemInfo tab.");

      // The DataContext must be a DataSet, or this cast throws.
      m_dataset_InSettings = (DataSet)this.DataContext;

      // Text containing the "{NewLine}" placeholder is rebuilt with real line breaks, one line for
      // each segment.
      string[] spearator = { "{NewLine}" };
      string[] td = txt_content.Text.Split(spearator, StringSplitOptions.None);
      // With no placeholder, Split returns one segment and the text stays as it is. Otherwise
      // every segment, the last one included, gets a line break, so "A{NewLine}B" becomes A,
      // newline, B, newline.
      if (td.Length >= 2)
      {
        this.txt_content.Text = "";
        for (int i = 0; i < td.Length; i++)
        {
          txt_content.Text += td[i] + Environment.NewLine;
        }
      }
    }

    /// <summary>
    /// Asks for a target file, then writes the report on a worker thread. Cancelling the dialog or
    /// leaving the name empty does nothing.
    /// </summary>
    private void btn_export_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

        // The default name is the marketing name with spaces turned into underscores and made
        // filename-safe, followed by the current UTC date as yyyyMMdd in parentheses. The en-us
        // culture keeps the date digits independent of the user's locale.
        dlg.FileName = FileProcess.ConvertToValidFilename(m_dataset_InSettings.MarketingName.Replace(' ', '_')) + "(" + DateTime.UtcNow.ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-us")) + ")";
        dlg.DefaultExt = ".txt";
        dlg.Filter = "text files (*.txt)|*.txt";
        dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        bool? result = dlg.ShowDialog();

        if (result == true)
        {
          if (!dlg.FileName.Equals(""))
          {            
            var window = (MainWindow)Window.GetWindow(this);
            // The busy message is shown before the worker starts. Only
            // bw_export_RunWorkerCompleted hides it, whether the export succeeds or fails.
            window.ShowMessageBox("test", MainWindow.MessageType.Scanning, true);

            // The chosen path reaches the worker through this field, so it must be set before
            // RunWorkerAsync.
            str_SaveFileName = dlg.FileName;
            BackgroundWorker bw_export = new BackgroundWorker();
            bw_export.DoWork += new DoWorkEventHandler(bw_export_DoWork);
            bw_export.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_export_RunWorkerCompleted);
            bw_export.RunWorkerAsync();

          }
        }
      }
      catch (Exception ex)
      {
        // Only errors from building the dialog or starting the worker land here. Errors inside the
        // worker arrive as e.Error in the completion handler.
        Helpers.Log("[ERROR]: " + ex.Message);
        Helpers.ShowDebug(ex.Message, false);
      }
    }

        
    /// <summary>
    /// Runs on the UI thread after bw_export_DoWork ends. It hides the busy message first, then
    /// reports any exception the worker threw, such as a failed write or an error exportInfo does
    /// not catch.
    /// </summary>
    private void bw_export_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        var window = (MainWindow)Window.GetWindow(this);
        window.ShowMessageBox("test", MainWindow.MessageType.Scanning, false);
        if (e.Error != null)
        {
          Helpers.Log("[ERROR]: " + e.Error.Message);
          MessageBox.Show("Export error.");
        }
    }
    private string str_SaveFileName = "";

    private void bw_export_DoWork(object sender, DoWorkEventArgs e)
    {
        // Writes the whole report built with exportFile true, overwriting any existing file at the
        // path.
        File.WriteAllText(str_SaveFileName, exportInfo(true));
    }


    /// <summary>
    /// Token entered in the call-center dialog. It is copied here on the UI thread for the send
    /// worker and is later saved as OldCRCValue.
    /// </summary>
    string str_token = "";

    /// <summary>
    /// Asks for a code in a modal dialog placed at the main window's top-left corner. On Ok, it
    /// sends the report from a worker thread.
    /// </summary>
    private void btn_sendContent_Click(object sender, RoutedEventArgs e)
    {
      CheckCallCenterWindow _win = new CheckCallCenterWindow();      
      _win.Top = mainwindow.Top;
      _win.Left = mainwindow.Left;
      _win.Owner = mainwindow;                  
      _win.MessageType(MainWindow.MessageType.Input);      
      _win.ShowDialog();
            
      // Only an Ok result from the dialog, given for an accepted code, starts a send. Its token is
      // copied into str_token before the worker runs.
      if (_win.messageType == MainWindow.MessageReturnType.Ok)
      {
        try
        {
          str_token = _win.str_token;

          var window = (MainWindow)Window.GetWindow(this);
          window.ShowMessageBox("test", MainWindow.MessageType.Sending, true);
          
          BackgroundWorker bw_send = new BackgroundWorker();
          bw_send.DoWork += new DoWorkEventHandler(bw_send_DoWork);
          bw_send.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_send_RunWorkerCompleted);
          bw_send.RunWorkerAsync();
        }
        catch (Exception ex)
        {
          Helpers.Log("Send info to call center error : " + ex.Message);
          MessageBox.Show("Send error.");
          var window = (MainWindow)Window.GetWindow(this);
          window.ShowMessageBox("test", MainWindow.MessageType.Sending, false);
        }
      }            
      _win = null;
    }
    /// <summary>
    /// Hides the sending message. Only when the worker set sendSucc does it show a confirmation
    /// dialog and save the token as an integer setting. A token that Convert.ToInt32 rejects is
    /// swallowed by the empty catch, and the old setting stays. A worker exception leaves sendSucc
    /// false, so nothing is shown for it here.
    /// </summary>
    private void bw_send_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        var window = (MainWindow)Window.GetWindow(this);
        window.ShowMessageBox("test", MainWindow.MessageType.Sending, false);
        if (sendSucc)
        {
          CheckCallCenterWindow _win = new CheckCallCenterWindow();
          _win.Top = mainwindow.Top;
          _win.Left = mainwindow.Left;
          _win.Owner = mainwindow;          
          _win.MessageType(MainWindow.MessageType.OnlyOK);
          _win.ShowDialog();
          try {
              Properties.Settings.Default.OldCRCValue = Convert.ToInt32(str_token);
              Properties.Settings.Default.Save();
          }
          catch
          {
              
          }
        }        
    }
    private void bw_send_DoWork(object sender, DoWorkEventArgs e)
    {
        sendSucc = false;
        // The token, serial number and report are serialized into one JSON object. That text is then
        // gzip-compressed and Base64-encoded before posting.
        String str_transferdata = Newtonsoft.Json.JsonConvert.SerializeObject(new { token = str_token, barcode = m_dataset_InSettings.ProductSerialNumber, otherInfo = exportInfo(false) });
        Byte[] data_zip = Gzip(str_transferdata);
        String str_data = ToBase64(data_zip);
        // PostData blocks this worker thread until the whole reply body has been read.
        String result = PostData(str_data);
        // sendSucc is true only for a reply of exactly "ok". An exception from PostData ends this
        // worker with sendSucc false.
        if (result == "ok")
        {
          sendSucc = true;
        }
        else if (result == "error")
        {
          sendSucc = false;
        }
    }

    #region Privacy Policy
    /// <summary>
    /// Opens the privacy-policy page in the default browser. There is one page for the traditional
    /// Chinese resource, one for the simplified Chinese resource and a third for every other
    /// language. The name comparison ignores case.
    /// </summary>
    private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {

        if (m_sCurrentLang.Equals("Resource_zh-TW", StringComparison.OrdinalIgnoreCase))
        {
            System.Diagnostics.Process.Start("https://tw.vendor.example/page/privacy-policy/");
        }
        else if (m_sCurrentLang.Equals("Resource_zh-CN", StringComparison.OrdinalIgnoreCase))
        {
            System.Diagnostics.Process.Start("https://cn.vendor.example/page/privacy-policy/");
        }
        else
        {
            System.Diagnostics.Process.Start("https://www.vendor.example/page/privacy-policy/");
        }

    }
    #endregion
    
    /// <summary>
    /// Builds the report as fixed-width lines: each label is padded to 30 characters so every value
    /// starts in the same column. Sections follow a set order: system summary, programs and
    /// features, Windows hotfixes, then OS activation. Most hardware blocks catch their own errors
    /// and only lose their lines. The hotfix block has no try, so its errors leave the method.
    /// </summary>
    private string exportInfo(bool exportFile)
    {
      Helpers.Log("Exporting system information.");

      string str = "";
      int spaceLength = 30;
      System.Text.StringBuilder outputbuilder = new System.Text.StringBuilder();



      outputbuilder.Append("------------------" + Environment.NewLine + "System Information" + Environment.NewLine + "------------------" + Environment.NewLine);

      //MAC address
      if (!exportFile)
      {
        // MAC addresses go only into the sent report. str holds the label for the first adapter
        // and is cleared afterwards, so later adapters get a blank padded label and line up under
        // the first.
        str = "MAC address:";
        foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
        {
          str = str.PadRight(spaceLength, ' ');
          outputbuilder.Append(str + item.Description + ":" + item.GetPhysicalAddress().ToString() + Environment.NewLine);
          str = "";
        }
      }

      //備貨編碼
      str = "Serial Number:";
      str = str.PadRight(spaceLength, ' ');
      outputbuilder.Append(str + m_dataset_InSettings.ProductSerialNumber + Environment.NewLine);

      //Product Name
      str = "Product Name:";
      str = str.PadRight(spaceLength, ' ');
      outputbuilder.Append(str + m_dataset_InSettings.MarketingName + Environment.NewLine);

      //Windows Version
      str = "OS:";
      str = str.PadRight(spaceLength, ' ');
      str = str + m_dataset_InSettings.OsVersionCaptionAndArchitecture;
      // The suffix is built from registry values that may be absent. With ReleaseId R,
      // CurrentBuild B and UBR U, the line ends in " Ver.R(OS build B.U)". A missing value drops
      // only its own part.
      if (Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\", "ReleaseId", null) != null)
      {
        str = str + " Ver." + Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\", "ReleaseId", null).ToString();
      }
      if (Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\", "CurrentBuild", null) != null)
      {
        str = str + "(OS build " + Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\", "CurrentBuild", null).ToString();

        if (Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\", "UBR", null) != null)
        {
          str = str + "." + Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\", "UBR", null).ToString();
        }

        str = str + ")";
      }
      outputbuilder.Append(str + Environment.NewLine);

      //OS serial
      str = "Windows Product Key:";
      str = str.PadRight(spaceLength, ' ');
      outputbuilder.Append(str + m_dataset_InSettings.OsSerialNumber + Environment.NewLine);

      //HDI version
      str = "HDI Build:";
      str = str.PadRight(spaceLength, ' ');
      // Line breaks inside the build text become spaces so the value stays on one report line.
      outputbuilder.Append(str + m_dataset_InSettings.HdiVersion.Replace(Environment.NewLine, " ") + Environment.NewLine);

      //BIOS version
      str = "BIOS Version:";
      str = str.PadRight(spaceLength, ' ');
      outputbuilder.Append(str + m_dataset_InSettings.BiosVersion + Environment.NewLine);

      //BIOS release date
      str = "BIOS Release Date:";
      str = str.PadRight(spaceLength, ' ');
      outputbuilder.Append(str + m_dataset_InSettings.BiosReleaseDate + Environment.NewLine);

      //EC version
      str = "EC Version:";
      str = str.PadRight(spaceLength, ' ');
      outputbuilder.Append(str + m_dataset_InSettings.EcVersion + Environment.NewLine);

      try
      {
        // A CPU line is added for each processor object with a non-empty name, so several sockets
        // give several lines. Only ManagementException is caught, and any other exception ends
        // exportInfo.
        string query = "SELECT * FROM Win32_Processor";
        string cpuName = "";
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", query))
        {
             foreach (ManagementObject queryObj in searcher.Get())
            {
              cpuName = Convert.ToString(queryObj["Name"]);
              if (!String.IsNullOrEmpty(cpuName))
              {
                str = "CPU:";
                str = str.PadRight(spaceLength, ' ');
                outputbuilder.Append(str + cpuName + Environment.NewLine);
              }
            }
        }
      }
      catch (ManagementException ex)
      {
        Helpers.Log("[ERROR]: " + ex.Message);
        Helpers.ShowDebug("An error occurred while querying for WMI data: " + ex.Message, false);
      }

      //Memory
      str = "Memory:";
      str = str.PadRight(spaceLength, ' ');
      try
      {
        List<string> outputMemoryDetailListStr = new List<string>();
        ulong totalMemSizeMb = 0;
        int speed = 0;

        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PhysicalMemory"))
        {
          foreach (ManagementObject queryObj in searcher.Get())
          {
            string outputMemoryDetailStr = "";
            // Detail lines start with blank padding so they line up under the value column.
            outputMemoryDetailStr = outputMemoryDetailStr.PadRight(spaceLength, ' ');

            string memSize = Convert.ToString(queryObj["Capacity"]);
            ulong memSizeMb = 0;
            if (ulong.TryParse(memSize, out memSizeMb))
            {
              // Capacity in bytes becomes whole MiB by integer division. For example, 17179869184
              // bytes gives 16384. Modules of 10240 MiB or more show in GB, so this one reads "16
              // GB", while an 8192 MiB module reads "8192 MB".
              memSizeMb = (ulong)Math.Ceiling((double)(memSizeMb / 1048576));

              if (memSizeMb >= 10240)
              {
                memSize = (ulong)Math.Ceiling((double)(memSizeMb / 1024)) + " GB";
              }
              else
              {
                memSize = memSizeMb + " MB";
              }

              totalMemSizeMb += memSizeMb;
            }

            // SMBIOSMemoryType is tried first. If its conversion throws, the older MemoryType
            // property is used instead.
            int iMemType = 0;
            try
            {
              iMemType = Convert.ToInt32(queryObj["SMBIOSMemoryType"]);
            }
            catch
            {
              iMemType = Convert.ToInt32(queryObj["MemoryType"]);
            }

            string strMemType = "";
            // Codes follow the SMBIOS memory type numbering. Only the listed DDR codes get a name.
            // Other codes from 1 to 25 show "non-DDR memory", and any other code leaves the type
            // empty.
            switch (iMemType)
            {
              case 20: strMemType = "DDR"; break;
              case 21: strMemType = "DDR2"; break;
              case 22: strMemType = "DDR2 FB-DIMM"; break;
              case 24: strMemType = "DDR3"; break;
              case 26: strMemType = "DDR4"; break;
              default: if ((iMemType >= 1 && iMemType <= 19) || iMemType == 23 || iMemType == 25) { strMemType = "non-DDR memory"; } break;
            }

            string speedStr = Convert.ToString(queryObj["Speed"]);
            // speed is overwritten for each module, so after the loop it holds the last module's
            // value.
            speed = Convert.ToInt32(queryObj["Speed"]);
            string memMft = Convert.ToString(queryObj["Manufacturer"]);
            string memPrtNum = Convert.ToString(queryObj["PartNumber"]);
            outputMemoryDetailStr = outputMemoryDetailStr + " - " + memSize + ", " + strMemType + "-" + speedStr + ", " + memMft + " " + memPrtNum + Environment.NewLine;
            outputMemoryDetailListStr.Add(outputMemoryDetailStr);
          }
        }

        string strTotalMemSize = "";
        // The total uses the same 10240 MiB threshold but keeps up to two decimals. Two 16384 MiB
        // modules give 32768 MiB, shown as "32 GB", and 12800 MiB would show "12.5 GB".
        if (totalMemSizeMb >= 10240)
        {
          double mem_GB = totalMemSizeMb / 1024d;
          strTotalMemSize = mem_GB.ToString("0.##") + " GB";
        }
        else
        {
          strTotalMemSize = totalMemSizeMb + " MB";
        }

        // The summary shows half of the last module's Speed: 3200 gives "@ 1600 MHz".
        str = str + strTotalMemSize + " @ " + speed / 2 + " MHz" + Environment.NewLine;
        str += string.Join("", outputMemoryDetailListStr.ToArray());
      }
      catch (ManagementException ex)
      {
        Helpers.Log("[ERROR]: " + ex.Message);
        Helpers.ShowDebug("An error occurred while querying for WMI data: " + ex.Message, false);
      }
      outputbuilder.Append(str);
      //VBIOS & total graphic memory
      string GPUDescription = "";
      int iGPUIndex = 0;      
      // Comma-separated figures from the hardware-monitor library, one per GPU of the library's
      // matched type. An empty result leaves strTotalMemories null, and the WMI size stands.
      string strTotalMemory_GPU = GetVBiosVersionAndTotalMemory();

      string[] strTotalMemories = null;
      if (!String.IsNullOrEmpty(strTotalMemory_GPU))
      {
        strTotalMemories = strTotalMemory_GPU.Split(',');
      }

      try   {
          using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController"))
          {

              foreach (ManagementObject queryObj in searcher.Get())
              {
                  GPUDescription = Convert.ToString(queryObj["Description"]);
                  string strTotalMemory = Convert.ToString(queryObj["AdapterRAM"]);
                  ulong totalMemory = 0;

                  if (ulong.TryParse(strTotalMemory, out totalMemory))
                  {
                      // AdapterRAM bytes become whole MiB. An unparsable value leaves totalMemory
                      // at 0.
                      totalMemory = (ulong)Math.Ceiling((double)(totalMemory / 1048576));
                  }

                  if (!String.IsNullOrEmpty(GPUDescription))
                  {
                      str = "Graphics:";
                      str = str.PadRight(spaceLength, ' ');

                      if (GPUDescription.ToLower().Contains("nvidia"))
                      {
                          // Get Nvidia GPU VRAM from the hardware monitor library in case of wrong VRAM size on Win32_VideoController
                          if (strTotalMemories != null && strTotalMemories.Length > iGPUIndex)
                          {
                              ulong nvidiaGPUmemory = 0;
                              if (ulong.TryParse(strTotalMemories[iGPUIndex], out nvidiaGPUmemory))
                              {
                                  nvidiaGPUmemory = (ulong)Math.Ceiling((double)(nvidiaGPUmemory / 1024));
                              }

                          if (nvidiaGPUmemory>totalMemory)
                              totalMemory = nvidiaGPUmemory;
                          }
                      }

                      // Adapters with an empty Description produce no line.
                      outputbuilder.Append(str + GPUDescription.Trim() + ", " + totalMemory + " MB" + Environment.NewLine);
                    }
              }
          }
      }
      catch (ManagementException ex)
      {
          Helpers.Log("[ERROR]: " + ex.Message);
          Helpers.ShowDebug("An error occurred while querying for WMI data: " + ex.Message, false);
      }

      str = "VBIOS Version:";
      str = str.PadRight(spaceLength, ' ');
      outputbuilder.Append(str + m_dataset_InSettings.VBiosVersion + Environment.NewLine);
      //Hard disk drive
      try
      {
        // MSFT_PhysicalDisk lives in the Storage WMI namespace, not root\CIMV2. Every exception is
        // caught here, so a failed query only drops the drive lines.
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\Microsoft\\Windows\\Storage", "SELECT * FROM MSFT_PhysicalDisk"))
        {
          foreach (ManagementObject mo in searcher.Get())
          {
            string diskManufacturer = Convert.ToString(mo["Manufacturer"]).Trim();
            string diskModel = Convert.ToString(mo["Model"]);
            Convert.ToUInt16(mo["BusType"]);
            UInt16 mediaType = Convert.ToUInt16(mo["MediaType"]);
            string diskType = "HDD";
            // Only MediaType 4 is labelled SSD. Every other value, unspecified included, is
            // labelled HDD.
            if (mediaType == 4)
            {
              diskType = "SSD";
            }
            string diskTotalSizeStr = Convert.ToString(mo["Size"]);
            ulong diskTotalSize = 0;
            if (ulong.TryParse(diskTotalSizeStr, out diskTotalSize))
            {
              diskTotalSize = (ulong)Math.Ceiling((double)(diskTotalSize / 1048576));
            }

            // Sizes of 10240 MiB or more print in GB with up to two decimals. For example,
            // 512110190592 bytes gives 488386 MiB and "476.94 GB".
            if (diskTotalSize >= 10240)
            {
              double diskGB = diskTotalSize / 1024d;
              diskTotalSizeStr = diskGB.ToString("0.##") + " GB";
            }
            else
            {
              diskTotalSizeStr = diskTotalSize + " MB";
            }

            // Disks with no model produce no line. An empty manufacturer is left out together with
            // its trailing space.
            if (!String.IsNullOrEmpty(diskModel))
            {
              str = "Drive:";
              str = str.PadRight(spaceLength, ' ');
              outputbuilder.Append(str + diskType + ", " + (String.IsNullOrEmpty(diskManufacturer) ? "" : diskManufacturer + " ") + diskModel + ", " + diskTotalSizeStr + Environment.NewLine);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Helpers.Log("[ERROR]: " + ex.Message);
        Helpers.ShowDebug(ex.Message, false);
      }

      //Network adapter
      //Intel(R) Ethernet Connection (2) I219-LM
      //KillerTM Wi-Fi 6 AX1650x 160MHz Wireless Network Adapter (200NGW)
      try
      {
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_NetworkAdapter"))
        {
          foreach (ManagementObject mo in searcher.Get())
          {
            string isPhysicalAdapter = Convert.ToString(mo["PhysicalAdapter"]);
            string ProductName = Convert.ToString(mo["ProductName"]);

            // PhysicalAdapter is compared as text. A missing value converts to an empty string and
            // counts as not physical, so virtual adapters are skipped.
            if (isPhysicalAdapter.Equals("True", StringComparison.OrdinalIgnoreCase))
            {
              str = "Network:";
              str = str.PadRight(spaceLength, ' ');
              outputbuilder.Append(str + ProductName + Environment.NewLine);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Helpers.Log("[ERROR]: " + ex.Message);
        Helpers.ShowDebug(ex.Message, false);
      }
      //Shift mode
      try
      {
        str = "SHIFT mode:";
        str = str.PadRight(spaceLength, ' ');
        // Reads a value from a 32-bit registry key of a vendor utility and prints "None" when the
        // value is absent.
        if (Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Dragon Center\\", "Shift", null) != null)
        {
            outputbuilder.Append(str + Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Dragon Center\\", "Shift", null).ToString() + Environment.NewLine);
        }
        else
        {
            outputbuilder.Append(str + "None" + Environment.NewLine);
        }
          

        //Power plan
        str = "Power Plan:";
        str = str.PadRight(spaceLength, ' ');
        string retStr = "";


        Process promptProcess = new Process();
        promptProcess.StartInfo.UseShellExecute = false;
        promptProcess.StartInfo.RedirectStandardInput = true;
        promptProcess.StartInfo.RedirectStandardOutput = true;
        promptProcess.StartInfo.RedirectStandardError = true;
        promptProcess.StartInfo.CreateNoWindow = true;
        promptProcess.StartInfo.FileName = "powercfg.exe"; // Executable
        promptProcess.StartInfo.Arguments = "/getactivescheme";
        promptProcess.Start(); // Starts running your command.
        // Output is read to the end before WaitForExit, because waiting first could stall if the
        // child filled the output pipe. The captured text, with its own line breaks, becomes the
        // Power Plan value.
        retStr = promptProcess.StandardOutput.ReadToEnd(); // Receives the standard output, or the console, and writes it to a string.
        promptProcess.WaitForExit(); // Pauses the program until the process has finished running.
        promptProcess.Dispose();
        outputbuilder.Append(str + retStr + Environment.NewLine);
      }
      catch (Exception ex)
      {
        Helpers.Log("[ERROR]: " + ex.Message);
        Helpers.ShowDebug(ex.Message, false);
      }


      //Installed Software列表
      var q_outputList = new System.Collections.ObjectModel.ObservableCollection<Driver>();
      var q_outputList_FAE = new System.Collections.ObjectModel.ObservableCollection<Driver>();
      // Widest application name, used as the first column width for both program lists and the
      // hotfix list.
      int iNameLength = 0;

      foreach (Driver item in SysInfo.GetInstalledApplicationList())
      {
        if (item.Name.Length > iNameLength)
        {
          iNameLength = item.Name.Length;
        }

        // Entries matched by CompareFAEListDriverName are listed first, in their original order,
        // and all the rest follow.
        if (CompareFAEListDriverName(item.Name))
        {
          q_outputList_FAE.Add(item);
        }
        else
        {
          q_outputList.Add(item);
        }
      }

      //Programs and Features
      outputbuilder.Append(Environment.NewLine + "---------------------" + Environment.NewLine + "Programs and Features" + Environment.NewLine + "---------------------" + Environment.NewLine);

      //FAE driver
      foreach (Driver item in q_outputList_FAE)
      {
        outputbuilder.Append(CHT_WordPadLeftRight(item.Name, false, iNameLength, ' '));
        outputbuilder.Append(" , ");
        // The version column is 20 display columns wide, and longer values are cut to fit.
        outputbuilder.Append(CHT_WordPadLeftRight(item.DisplayVersion, false, 20, ' '));
        outputbuilder.Append(" , ");
        outputbuilder.Append(item.InstallDate + Environment.NewLine);
      }

      //Others
      foreach (Driver item in q_outputList)
      {
        outputbuilder.Append(CHT_WordPadLeftRight(item.Name, false, iNameLength, ' '));
        outputbuilder.Append(" , ");
        outputbuilder.Append(CHT_WordPadLeftRight(item.DisplayVersion, false, 20, ' '));
        outputbuilder.Append(" , ");
        outputbuilder.Append(item.InstallDate + Environment.NewLine);
      }

      //Hot fix list
      outputbuilder.Append(Environment.NewLine + "---------------------" + Environment.NewLine + "Windows Hotfix" + Environment.NewLine + "---------------------" + Environment.NewLine);
      using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_QuickFixEngineering"))
      {
        foreach (ManagementObject quickFixObj in searcher.Get())
        {
          // Hotfix IDs use the program-name width so their columns line up with the section above.
          outputbuilder.Append(CHT_WordPadLeftRight(quickFixObj["HotFixID"].ToString(), false, iNameLength, ' '));
          outputbuilder.Append(" , ");
          outputbuilder.Append(CHT_WordPadLeftRight(quickFixObj["Description"].ToString(), false, 20, ' '));
          outputbuilder.Append(" , ");
          try
          {
            // InstalledOn conversion can throw. Such a row ends after the description column with
            // no date.
            outputbuilder.Append(Convert.ToDateTime(quickFixObj["InstalledOn"]).ToString("yyyyMMdd") + Environment.NewLine);
          }
          catch
          {
              //skip in case of binary cast error
              outputbuilder.Append(Environment.NewLine);
          }

        }

      }

      string strReturn = outputbuilder.ToString();

      //OS activation status
      strReturn = strReturn + Environment.NewLine + "-------------" + Environment.NewLine + "OS Activation" + Environment.NewLine + "-------------";
      try
      {
        ProcessStartInfo start = new ProcessStartInfo();
        start.FileName = "cscript.exe";
        // Runs slmgr.vbs /dli through cscript from the system folder. //Nologo keeps the script
        // host banner out of the captured text, which is appended as is.
        start.Arguments = "//Nologo " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "slmgr.vbs") + " /dli";
        start.UseShellExecute = false;// Do not use OS shell
        start.RedirectStandardOutput = true; // Any output, generated by application will be redirected back
        start.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.System);
        start.CreateNoWindow = true; // Don't create a console window
        using (Process process = Process.Start(start))
        {
          // Read the output (or the error)
          using (StreamReader reader = process.StandardOutput)
          {
            string result = reader.ReadToEnd();
            strReturn = strReturn + Environment.NewLine + result;
          }
        }

      }
      catch (Exception ex)
      {
        Helpers.Log("[ERROR]: " + ex.Message);
        Helpers.ShowDebug(ex.Message, false);
      }

      return strReturn;
    }


    /// <summary>
    /// Opens the hardware-monitor library with only GPU readings enabled. For each hardware item of
    /// the listed GPU type, it splits the item's report on commas and appends the second field,
    /// comma-joined in hardware order, to the returned string. Any exception is printed to the
    /// console, and whatever was collected so far is returned. Close runs in finally whenever the
    /// object was created.
    /// </summary>
    static String GetVBiosVersionAndTotalMemory()
    {
      String TempVBiosVersions = "N/A";
      String TempTotalMemory = "";
      Monitor.Hardware.Computer thisComputer = null;
      try
      {

        thisComputer = new Monitor.Hardware.Computer()
        {
          GPUEnabled = true
        };

        thisComputer.Open();
        foreach (var hardwareItem in thisComputer.Hardware)
        {
            // Cover all hardware type you'd like to get the information
            if (hardwareItem.HardwareType == Monitor.Hardware.HardwareType.GpuNvidia)
            {
                string[] OutPutStrList = hardwareItem.GetReport().Split(',');
                // "N/A" marks that no GPU has been seen yet. The first GPU starts the lists, and
                // later ones append after a comma.
                if (TempVBiosVersions.Equals("N/A", StringComparison.OrdinalIgnoreCase))
                {
                    TempVBiosVersions = OutPutStrList[0];
                    if(OutPutStrList.Length > 1)
                        TempTotalMemory = OutPutStrList[1];
                }
                else
                {
                    TempVBiosVersions = TempVBiosVersions + "," + OutPutStrList[0];
                    if(OutPutStrList.Length > 1)
                        TempTotalMemory = TempTotalMemory + "," + OutPutStrList[1];
                }
                
            }

        }

      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
      }
      finally
      {
        if (thisComputer != null) thisComputer.Close();
      }

      return TempTotalMemory;

    }
    
    /// <summary>
    /// Returns true when the name contains any listed substring. String.Contains is ordinal and
    /// case-sensitive, so a name in different letter case does not match.
    /// </summary>
    private bool CompareFAEListDriverName(string name)
    {
      if (
        name.Contains("Asmedia") ||
        name.Contains("Intel(R)") ||
        name.Contains("Intel") ||
        name.Contains("Killer") ||
        name.Contains("NVIDIA") ||
        name.Contains("Qualcomm") ||
        name.Contains("Realtek") ||
        name.Contains("Synaptics") ||
        name.Contains("ELAN") ||
        name.Contains("PELRAVEL") ||
        name.Contains("Battery Calibration") ||
        name.Contains("BurnRecovery") ||
        name.Contains("Dragon Center") ||
        name.Contains("Dragon Gaming Center") ||
        name.Contains("Help Desk") ||
        name.Contains("Nahimic") ||
        name.Contains("SCM") ||
        name.Contains("SteelSeries Engine") ||
        name.Contains("KLM")
        )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Cuts or pads org to a display width of sLen. Characters above code 128 count as two columns,
    /// except ®, which counts as one. rLen adds back the extra columns of wide characters, because
    /// PadLeft and PadRight count characters, not columns. Example: two wide characters then "AB"
    /// with sLen 8 give len 6 and rLen 8 - (6 - 4) = 6, so two pad characters are added. bool_RL
    /// true pads on the left, false on the right.
    /// </summary>
    private string CHT_WordPadLeftRight(string org, bool bool_RL, int sLen, char padStr)
    {
      string rs = "";
      int len = 0;
      int rLen = 0;

      for (int i = 0; i < org.Length; i++)
      {
        string char_ = org.Substring(i, 1);
        int clen = 0;

        //為了要讓 ® 不被拆兩個Byte
        if (Convert.ToInt32(char_[0]) > 128 || Convert.ToInt32(char_[0]) < 0)
        {
            if (!char_.Contains("®"))
            {
                clen = 2;
            }
            else
            {
                clen = 1;
            }
        }        
        else
        {
          clen = 1;
        }

        len += clen;

        // A character that would push the width past sLen ends the loop, so a wide character is
        // never split across the limit.
        if (len > sLen)
        {
          len -= clen;
          break;
        }

        rs += char_;
      }

      rLen = sLen - (len - rs.Length);

      if (bool_RL)
      {
        return rs.PadLeft(rLen, padStr);
      }
      else
      {
        return rs.PadRight(rLen, padStr);
      }
    }

    //*************************zip&base64
    private Byte[] Gzip(String data_source)
    {
        try
        {
            // The text is encoded as UTF-8 before compression.
            byte[] data_compress = Encoding.UTF8.GetBytes(data_source);
            using (var compressedStream = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray, because disposal writes its
                // final block and trailer. ToArray still works on the closed MemoryStream.
                using (var zipStream = new GZipStream(compressedStream, CompressionMode.Compress))
                {
                    zipStream.Write(data_compress, 0, data_compress.Length);
                }
                return compressedStream.ToArray();
            }
        }
        catch (Exception ex) {
            // Any failure gives null instead of an exception.
            return null;
        }
    }
    private String ToBase64(Byte[] data) {
        try
        {
            // A null input from a failed Gzip makes Convert.ToBase64String throw, and that is
            // turned into null here.
            return Convert.ToBase64String(data);
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Posts the Base64 text as the raw request body with a form content type and returns the whole
    /// reply as a string. Network and HTTP errors are not caught, so they become the send worker's
    /// error and leave sendSucc false.
    /// </summary>
    private String PostData(String str_postdata) {
        WebRequest req = WebRequest.Create("https://ccc.vendor.example/GetBarcode/"); 
        req.Method = "POST";

        byte[] sentdata = Encoding.UTF8.GetBytes(str_postdata);
        req.ContentType = "application/x-www-form-urlencoded";
        // ContentLength is the UTF-8 byte count and must be set before GetRequestStream.
        req.ContentLength = sentdata.Length;
        using (Stream newStream = req.GetRequestStream())
        {
            newStream.Write(sentdata, 0, sentdata.Length);
        }
        //5.1 獲得網頁響應
        using (WebResponse res = req.GetResponse())//接收回應
        using (StreamReader reader = new StreamReader(res.GetResponseStream()))
        {
            return reader.ReadToEnd();
        }
    }
  }
}
