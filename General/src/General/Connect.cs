/*
 * Handles the program's network traffic: it posts form data to the live-update endpoint, downloads
 * files, and reads the current time from public time servers. QueryServer builds a client with no
 * proxy through CreateHttpClient, posts through PostToHttpClient and then disposes the client, so
 * every query opens a fresh connection. Download fetches the file for a Driver, checks it against
 * the Driver's CRC and moves the Driver's status forward only when the check passes. Every method
 * catches its own errors and reports them only through debug output and an empty, false or
 * MinValue result.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace General
{
    public class Connect
    {
        /// <summary>
        /// Read once, when the class is first used, from the LiveUpdateUrl app setting. The
        /// built-in address is used only when that setting is absent.
        /// </summary>
        private static string URL_LIVEUPDATE = System.Configuration.ConfigurationManager.AppSettings["LiveUpdateUrl"] ?? "http://updates.example/App/liveupdate";
        
        /// <summary>
        /// Disposes whatever client the caller passed in and writes a new one back through the ref
        /// parameter. The new handler has UseProxy turned off, so requests bypass any system proxy,
        /// and the given media type is the only Accept header added.
        /// </summary>
        internal static void CreateHttpClient(ref HttpClient httpClient, MediaTypeWithQualityHeaderValue headerMediaTypeValue)
        {
            if (httpClient != null) { httpClient.Dispose(); }

            HttpClientHandler httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseProxy = false;
            httpClient = new HttpClient(httpClientHandler);
            httpClient.DefaultRequestHeaders.Accept.Add(headerMediaTypeValue);
        }

        /// <summary>
        /// Sends postData as a URL-encoded form body and blocks on .Result until the reply has been
        /// read. A non-2xx status makes EnsureSuccessStatusCode throw into the same catch as a
        /// network error, so an empty string is the only failure signal a caller gets.
        /// </summary>
        internal static string PostToHttpClient(List<KeyValuePair<string, string>> postData,  ref HttpClient httpClient)
        {
            HttpContent httpContent = new FormUrlEncodedContent(postData);

            try
            {
                var response = httpClient.PostAsync(URL_LIVEUPDATE, httpContent).Result;
                response.EnsureSuccessStatusCode();
                string responseString = response.Content.ReadAsStringAsync().Result;
                return responseString;
            }
            catch (Exception ex)
            {
                Helpers.Log("[ERROR]: " + ex.Message.Replace("updates.example", "update server"));
                Helpers.ShowDebug(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// The network time is used, or the local clock's UTC time when GetNetworkTime returns
        /// MinValue. It is shifted to Taipei Standard Time (UTC+8) and written as an eight-digit
        /// yyyyMMdd string under en-us, which keeps the Gregorian calendar. A fixed salt is
        /// appended and the result is MD5-hashed. The code is the same for every call within one
        /// UTC+8 day and changes at 16:00 UTC.
        /// </summary>
        internal static string GenerateEncryptCode()
        {
            DateTime dt = GetNetworkTime();
            byte[] md5Bytes = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(TimeZoneInfo.ConvertTimeFromUtc(dt == DateTime.MinValue ? DateTime.UtcNow : dt, TimeZoneInfo.FindSystemTimeZoneById("Taipei Standard Time")).ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-us")) + "ENCRYPT_SALT_PLACEHOLDER"));

            StringBuilder sb = new StringBuilder();
            // Each of the 16 hash bytes becomes two lowercase hex digits, for example 0x0A gives
            // "0a", so the result is always 32 characters long.
            for (int i = 0; i < md5Bytes.Length; i++)
                sb.Append(md5Bytes[i].ToString("x2"));

            return sb.ToString();
        }

        /// <summary>
        /// 連線檢查server端latest update訊息
        /// </summary>
        internal static string QueryServer(List<KeyValuePair<string, string>> postData)
        {
            // CreateHttpClient disposes this first client at once and assigns a configured one, so
            // only the second client sends the request.
            HttpClient httpClient = new HttpClient();
            CreateHttpClient(ref httpClient, new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("multipart/form-data"));
            string result = PostToHttpClient(postData, ref httpClient);
            httpClient.Dispose();
            return result;
        }

        /// <summary>
        /// Download
        /// </summary>
        internal static void Download(Driver driver, string tempFolderPath, string filename)
        {
            if (driver.CurrentStatus != Driver.ProcessStatus.READY_FOR_DOWNLOAD) return;

            try
            {
                // The folder and the file name are joined by plain concatenation, so
                // tempFolderPath must end with a directory separator. File.Create overwrites any
                // file already at that path.
                using (Stream output = File.Create(tempFolderPath + filename))
                {
                    try
                    {
                        HttpClientHandler httpClientHandler = new HttpClientHandler();
                        httpClientHandler.UseProxy = false;
                        using (HttpClient httpClient = new HttpClient(httpClientHandler))
                        {
                            var response = httpClient.GetStreamAsync(driver.Link);
                            response.Result.CopyTo(output);
                        }

                        // The file is flushed and closed before the CRC check because the check is
                        // given the path, not this stream.
                        output.Flush();
                        output.Close();
                        // The file is kept only when it matches the CRC that the server lists for it.
                        if (FileProcess.IsCrc32Match(tempFolderPath + filename, driver.Crc))
                            driver.CurrentStatus = Driver.ProcessStatus.DOWNLOADED;
                        else
                        {
                            File.Delete(tempFolderPath + filename);
                            driver.CurrentStatus = Driver.ProcessStatus.DOWNLOADED_FAILED;
                        }
                    }
                    catch (Exception exDownload)
                    {
                        // When the download fails, the Driver status stays READY_FOR_DOWNLOAD and
                        // the partly written file remains on disk.
                        output.Flush();
                        output.Close();
                        Helpers.ShowDebug(exDownload.Message);
                    }
                }
            }
            catch (Exception exCreateFile)
            {
                Helpers.ShowDebug(exCreateFile.Message);
            }
        }

        internal static bool StartDownload(string url, string tempFolderPath, string downloadFilename)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Proxy = null;
                    client.DownloadFile(url, downloadFilename);
                }
                return true;
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Asks each server in turn through the TCP daytime service on port 13 and returns the
        /// first acceptable reply. The time is in UTC, or in local time when ConvertToLocalTime is
        /// set. The result is MinValue when no server gives an acceptable answer.
        /// </summary>
        public static DateTime GetFastestNISTDate(bool ConvertToLocalTime = false)
        {
            DateTime dt = DateTime.MinValue;
            string[] serverNames = { "time.windows.com", "time.nist.gov", "time-nw.nist.gov", "time-a.nist.gov", "time-b.nist.gov" };

            foreach (string serverName in serverNames)
            {
                try
                {
                    string result = string.Empty;
                    using (var reader = new StreamReader(new System.Net.Sockets.TcpClient(serverName, 13).GetStream()))
                    {
                        result = reader.ReadToEnd();
                    }
                    
                    if (!string.IsNullOrEmpty(result))
                    {
                        // The reply is split on spaces: tokens[1] is the date as YY-MM-DD,
                        // tokens[2] is the time as HH:MM:SS and tokens[5] is a status field. Only
                        // a status of "0" is accepted; any other reply falls through to the next
                        // server.
                        var tokens = result.Split(' ');
                        if (tokens.Length >= 6)
                        {
                            var week = tokens[5];
                            if (week == "0")
                            {
                                var utcDate = tokens[1].Split('-');
                                var utcTime = tokens[2].Split(':');
                                DateTime t = new DateTime(Convert.ToInt32(utcDate[0]) + 2000, Convert.ToInt32(utcDate[1]), Convert.ToInt32(utcDate[2]), Convert.ToInt32(utcTime[0]), Convert.ToInt32(utcTime[1]), Convert.ToInt32(utcTime[2]));
                                dt = ConvertToLocalTime ? t.ToLocalTime() : t;

                                return dt;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helpers.ShowDebug(ex.Message, true);
                }
            }

            return dt;
        }

        /// <summary>
        /// Sends a 48-byte NTP client request over UDP to each server in turn and returns the
        /// transmit time of the first reply. A timeout or any other error moves on to the next
        /// server, and MinValue comes back when every server fails.
        /// </summary>
        public static DateTime GetNetworkTime(int timeout = 1000, bool ConvertToLocalTime = false)
        {
            DateTime dt = DateTime.MinValue;
            string[] servers = { "time.windows.com", "time.nist.gov", "wwv.nist.gov", "time-c.nist.gov", "time-d.nist.gov" };

            foreach (string server in servers)
            {
                try
                {
                    // NTP message size (RFC 2030)
                    var ntpData = new byte[48];

                    //Setting the Leap Indicator, Version Number and Mode values
                    ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

                    var addresses = Dns.GetHostEntry(server).AddressList;

                    //The UDP port number assigned to NTP is 123
                    var endPoint = new IPEndPoint(addresses[0], 123);
                    //NTP uses UDP

                    using (var socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp))
                    {
                        socket.Connect(endPoint);
                        // The timeout bounds Receive, the only call here that waits on the server.
                        // When it expires, Receive throws and the catch moves on to the next
                        // server.
                        socket.ReceiveTimeout = timeout;

                        //Stops code hang if NTP is blocked
                        socket.Send(ntpData);
                        socket.Receive(ntpData);
                        socket.Close();
                    }

                    //Offset to get to the "Transmit Timestamp" field (time at which the reply 
                    //departed the server for the client, in 64-bit timestamp format."

                    //Get the seconds part
                    ulong intPart = BitConverter.ToUInt32(ntpData, 40);

                    //Get the seconds fraction
                    ulong fractPart = BitConverter.ToUInt32(ntpData, 44);
                    //Convert From big-endian to little-endian
                    intPart = SwapEndianness(intPart);
                    fractPart = SwapEndianness(fractPart);

                    // The fraction counts units of 1/2^32 second, so multiplying it by 1000 and
                    // dividing by 0x100000000 gives milliseconds. For example, fractPart
                    // 0x80000000 adds 500 ms to intPart × 1000.
                    var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                    //**UTC** time
                    dt = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)milliseconds);
                    if (ConvertToLocalTime) dt = dt.ToLocalTime();
                    return dt;
                }
                catch (Exception ex)
                {
                    Helpers.ShowDebug(ex.Message, true);
                }
            }

            return dt;
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits, so 0x11223344 becomes 0x44332211. The masks
        /// drop any bits above bit 31.
        /// </summary>
        static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
    }
}
