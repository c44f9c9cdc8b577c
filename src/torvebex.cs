/*
 * Hosts a COM-visible WinForms user control that moves one DBF file between a web server and a
 * device reached through the native JB8800 library. The hosting page sets Url, cbjloginname,
 * cbjloginid and cbjbtnshow; these are copied into labels and a text box, and cbjbtnshow decides
 * which of the two action buttons is shown. The download button checks the device state, fetches
 * UpLoad/<MAC>/quavatro.DBF into C:\QUAVATRO with the shared WebClient, and the completion handler
 * then passes that file to downfile. The upload button calls upfile on the same local path, then
 * sends the file twice: as-is through the WebClient, and DES-encrypted through a separate request
 * to uploadcbj.aspx. Progress is reported by setting jdtmsg and then jdtbfb, which redraw the bar
 * and the status labels.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Management;
using System.Text;
using System.Security.Cryptography;

namespace TORVEBEX
{
    [GuidAttribute("769F0CAD-CF59-4235-9A41-4ACD8799ECE3")]
    public partial class torvebex : UserControl, AxMyControl
    {
        /// <summary>
        /// Native entry point that the download path calls with port 0 and the local DBF path once
        /// the file is on disk. The path is marshalled as an ANSI string, and DownOver treats a
        /// return value of 1 as success and any other value as failure.
        /// </summary>
        [DllImport("JB8800.dll", PreserveSig = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int downfile(int port, string pfile);

        /// <summary>
        /// Native entry point that the upload path calls with port 0 and the same local DBF path.
        /// The HTTP upload only starts when it returns 1; any other value ends the click with a
        /// failure message.
        /// </summary>
        [DllImport("JB8800.dll", PreserveSig = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int upfile(int port, string pfile);

        /// <summary>
        /// Used by CloseMessageBox to dismiss a modal message box found by its caption, which lets
        /// ShowMessageBoxTimeout close its own boxes after a delay.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EndDialog(IntPtr hDlg, out IntPtr nResult);
        /// <summary>
        /// Looks up a top-level window by title only, because the class name is passed as null. Any
        /// window whose caption matches can therefore be the one that gets closed.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// One WebClient serves both directions. Each click cancels an operation that is still
        /// running before it starts a new one, and a cancelled download raises a completed event
        /// that the download handler ignores.
        /// </summary>
        WebClient webClient = new WebClient();

        /// <summary>
        /// Interface IDs in brace-wrapped, upper-case form, so that riid.ToString("B").ToUpper() in
        /// the interface option methods can match them as switch cases.
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-C000-000000000046}";
        private const string _IID_IDispatchEx = "{A6EF9860-C720-11D0-9337-00A0C90DCAA9}";
        private const string _IID_IPersistStorage = "{0000010A-0000-0000-C000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-C000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";
        /// <summary>
        /// Bit flags reported to and checked for the host. Supported options are always the OR of
        /// both (value 3), while each interface group enables only one of them.
        /// </summary>
        const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        /// <summary>
        /// HRESULT values returned by the interface option methods.
        /// </summary>
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// Server base address, set through Url and mirrored into the hidden txtAddress label,
        /// which is where both click handlers read it from.
        /// </summary>
        private string _url;

        private string _cbjloginname;

        /// <summary>
        /// Backing text for jdtbfb: a whole-number percentage kept as a string and parsed again
        /// every time it is set.
        /// </summary>
        private string _bfb;

        /// <summary>
        /// Current status message. The jdtbfb setter reuses it, so callers set jdtmsg first and
        /// then jdtbfb.
        /// </summary>
        private string _msg;

        /// <summary>
        /// Holds "1" for upload-only mode, "2" for download-only mode; any other value leaves the
        /// buttons as the designer laid them out.
        /// </summary>
        private string _cbjbtnshow;

        private string _cbjloginid;

        /// <summary>
        /// Defaults to "0", and the errortimes setter turns a null assignment back into "0". No
        /// other code in the control reads it.
        /// </summary>
        private string _errortimes = "0";

        /// <summary>
        /// Read only by the interface option methods. Nothing in the control reassigns these two
        /// fields, so those methods always take the enabled branch.
        /// </summary>
        private bool _fSafeForScripting = true;

        private bool _fSafeForInitializing = true;

        /// <summary>
        /// The progress counters are reset before InitializeComponent builds the controls. At
        /// construction the backing fields for the login name, login id, button mode and URL still
        /// hold null, so no button branch runs here; the property setters apply those values when
        /// the host assigns them.
        /// </summary>
        public torvebex()
        {
            dwn = 0;
            total = 0;
            dwncount = 0;
            InitializeComponent();
            // The MAC is cached here for the uploadcbj.aspx query string, while the URL paths call
            // GetMacAddress again every time.
            mac = GetMacAddress();
            textId.Text = _cbjloginname;
            if (_cbjbtnshow == "1")
            {
                button1.Visible = true;
                btn_down.Visible = false;
            }
            else if (_cbjbtnshow == "2")
            {
                button1.Visible = false;
                btn_down.Visible = true;
            }
            lbczrid.Text = _cbjloginid;
            txtAddress.Text = _url;

        }
        /// <summary>
        /// Queries WMI for network adapter configurations and keeps the first one that reports a
        /// MacAddress, with colons removed. AppendLine adds a newline that Trim then strips again.
        /// The result is an empty string when no adapter reports an address. The value becomes both
        /// a folder name under UpLoad/ on the server and the mac query parameter.
        /// </summary>
        public string GetMacAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            StringBuilder s = new StringBuilder();
            foreach (ManagementObject mo in moc)
            {
                object macAddress = mo["MacAddress"];
                if (macAddress != null)
                {
                    s.AppendLine(macAddress.ToString().Replace(":", ""));
                    break;
                }
            }
            return s.ToString().Trim();
        }
        /// <summary>
        /// 显示下载进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webClient_DownloadProgressChanged(Object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, so it fits the bar's default range. The
            // received and total byte counts are stored so DownOver can later check that the file
            // arrived in full.
            progressBar1.Value = e.ProgressPercentage;
            lbl_pro.Text = e.ProgressPercentage.ToString() + "%";
            lbl_detail.Text = string.Format("正在下载文件，完成进度{0}/{1}(字节)", e.BytesReceived, e.TotalBytesToReceive);
            dwn = e.BytesReceived;
            total = e.TotalBytesToReceive;
        }
        /// <summary>
        /// 文件下载完成（写完并关闭）后再交给抄表机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Cancellation happens when a new click calls CancelAsync, and it is dropped silently
            // so the old request leaves no message behind.
            if (e.Cancelled)
                return;
            if (e.Error != null)
            {
                lbl_detail.Text = "下载抄表机数据失败！原因：" + e.Error.Message;
                MessageBox.Show(lbl_detail.Text);
            }
            else if (dwncount == 0)
            {
                dwncount = 1;
                StringBuilder sbmsg = new StringBuilder();
                DownOver(sbmsg);
                progressBar1.Value = 100;
                lbl_pro.Text = "100%";
                // DownOver writes this success phrase into sbmsg only when downfile returned 1.
                // Otherwise the failure text DownOver already wrote to lbl_detail is left in
                // place.
                if (sbmsg.ToString().Contains("下载抄表机数据成功"))
                    lbl_detail.Text = string.Format("下载抄表机数据成功!");

            }
        }
        /// <summary>
        /// Shows the upload progress percentage from the WebClient's asynchronous file upload, the
        /// first of the two uploads button1_Click_1 starts.
        /// </summary>
        private void webClient_UploadProgressChanged(Object sender, UploadProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
            lbl_pro.Text = e.ProgressPercentage.ToString() + "%";
            lbl_detail.Text = string.Format("正在上传文件，完成进度{0}/{1}(字节)", e.BytesReceived, e.TotalBytesToReceive);
        }
        /// <summary>
        /// Handles the end of the WebClient file upload only. The encrypted request to
        /// uploadcbj.aspx runs synchronously in the click handler and reports its outcome there.
        /// </summary>
        private void webClient_UploadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
                MessageBox.Show("上传被取消！");
            else if (e.Error != null)
                lbl_detail.Text = "上传抄表机数据失败！请重试！原因：" + e.Error.Message;
            else
            {
                progressBar1.Value = 100;
                lbl_pro.Text = "100%";
                lbl_detail.Text = string.Format("上传完成!");
            }
        }
        /// <summary>
        /// Expects the byte array that was uploaded as the operation's UserState and reports its
        /// length on success. A UserState of any other type makes the cast throw.
        /// </summary>
        private void request_UploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            byte[] bytes = (byte[])e.UserState;
            if (e.Error == null)
            {
                MessageBox.Show(string.Format("上传成功!文件大小{0}", bytes.Length));
            }
            else
            {
                MessageBox.Show(e.Error.Message);
            }
        }

        /// <summary>
        /// 从服务器下载DBF文件到抄表机上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_down_Click_1(object sender, EventArgs e)
        {
            // Clearing the counter here re-arms the completion handler so DownOver can run for
            // this click.
            dwncount = 0;
            lbl_detail.Text = "请勿关闭窗口！正在传输数据，请稍候......";
            btn_down.Enabled = false;
            StringBuilder sbmsg = new StringBuilder();
            string state = "-1";
            int statecode = 0;
            try
            {
                //获取抄表机通讯状态！
                state = cbj.hs_state(5).ToString();
                // A state of "119" is handled as no device found. Any other value that parses as
                // an integer and is not "-1" counts as ready; a value that is non-numeric or "-1"
                // falls to the initialisation-error message.
                switch (state)
                {
                    case "119":
                        sbmsg.AppendLine("未测到抄表机！");
                        lbl_detail.Text = "未测到抄表机!";
                        break;
                    default:
                        if (state != "-1" && int.TryParse(state, out statecode))
                        {
                            if (webClient.IsBusy)
                            {
                                webClient.CancelAsync();
                            }
                            // Removing the handler before adding it keeps exactly one subscription
                            // on the shared WebClient, no matter how many times the button is
                            // clicked.
                            webClient.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
                            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
                            webClient.DownloadFileCompleted -= new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
                            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
                            //先将需要下载到抄表机的文件下载到本地一份，然后通过抄表机组件将文件下载到抄表机上
                            string url = txtAddress.Text.Trim();
                            if (!txtAddress.Text.Trim().Contains("http://"))
                            {
                                url = "http://";
                            }
                            else
                            {
                                if (!url.EndsWith("/"))
                                {
                                    url = url + "/";
                                }
                            }
                            url = url + "UpLoad/" + GetMacAddress().Trim() + "/" + "quavatro.DBF";
                            //判断本电脑上的文件是否存在，存在则删除掉
                            if (File.Exists("C:\\QUAVATRO\\quavatro.DBF"))
                            {
                                File.Delete("C:\\QUAVATRO\\quavatro.DBF");
                            }
                            try
                            {
                                // Starts the transfer and returns at once. The rest of the work
                                // happens in the progress and completion handlers after this click
                                // method has finished.
                                webClient.DownloadFileAsync(new Uri(url), ("C:\\QUAVATRO\\quavatro.DBF"));
                            }
                            catch (Exception  ex)
                            {
                                lbl_detail.Text = "提示：生成临时文件过程中出现异常！";
                                sbmsg.AppendLine("提示：生成临时文件过程中出现异常！" + ex.Message);
                            }
                        }
                        else
                        {
                            sbmsg.AppendLine("初始化错误【当指定的串口不能够被打开时返回此错误/或抄表机驱动选择错误/或抄表机上为选中通讯状态】或其他原因:" + state);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                sbmsg.AppendLine("检测抄表机的时候出现错误：[请确保已安装抄表机插件],提示如下：" + ex.Message.ToString());
            }
            // This runs straight after the download has been started, not after it finishes. With
            // an empty sbmsg the label goes back to the in-progress text; any collected message is
            // shown in a message box.
            btn_down.Enabled = true;
            lbl_detail.Text = sbmsg.ToString();
            if (sbmsg.ToString().Trim() != "")
            {
                MessageBox.Show(sbmsg.ToString());
            }
            else if (!sbmsg.ToString().Trim().Contains("错误") && !sbmsg.ToString().Trim().Contains("提示"))
            {
                lbl_detail.Text = "请勿关闭窗口！正在传输数据，请稍候......";
            }
            else
            {
                lbl_detail.Text = "下载抄表机数据失败！";
            }
        }
        /// <summary>
        /// 临时文件下载完成后执行操作！
        /// </summary>
        /// <param name="sbmsg"></param>
        private void DownOver(StringBuilder sbmsg)
        {
            // TotalBytesToReceive is -1 when the server sends no length. In that case total < 0
            // lets the file through; otherwise every expected byte must have been received, e.g.
            // dwn 2048 with total 4096 goes to the incomplete branch.
            if (dwn == total || total < 0)
            {
                if (File.Exists("C:\\QUAVATRO\\quavatro.DBF"))
                {
                    // Each of these boxes blocks until the user closes it or the 2000 ms closer
                    // fires, so the native call starts only after both have been dismissed.
                    ShowMessageBoxTimeout("临时文件生成成功!", "水费易提示", MessageBoxButtons.OK, 2000);
                    lbl_detail.Text = "临时文件生成成功！";
                    ShowMessageBoxTimeout("请稍等,正在检测通讯中……！", "水费易提示", MessageBoxButtons.OK, 2000);
                    lbl_detail.Text = "请稍等,正在检测通讯中……！";
                    string name = "C:\\QUAVATRO\\quavatro.DBF";
                    int value = 0;
                    try
                    {
                        // If the native call throws, value stays 0 and the attempt is reported
                        // below as a failure.
                        value = downfile(0, name);
                    }
                    catch (Exception e)
                    {
                        ShowMessageBoxTimeout("异常:" + e.Message.ToString() + "！", "水费易提示", MessageBoxButtons.OK, 2000);
                    }
                    if (value == 1)
                    {
                        sbmsg.AppendLine("下载抄表机数据成功！");
                        lbl_detail.Text = "下载抄表机数据成功！";
                    }
                    else
                    {
                        sbmsg.AppendLine("下载抄表机数据失败！");
                        lbl_detail.Text = "下载抄表机数据失败！";
                    }
                }
                else
                {
                    ShowMessageBoxTimeout("提示：临时文件生成失败!", "水费易提示", MessageBoxButtons.OK, 2000);
                    lbl_detail.Text = "提示：临时文件生成失败！";
                }
            }
            else
            {
                ShowMessageBoxTimeout("提示：数据未下载完全!", "水费易提示", MessageBoxButtons.OK, 2000);
                lbl_detail.Text = "提示：临时文件生成失败！";
            }
        }

        /// <summary>
        /// 上传进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UploadProgressCallback(Object sender, UploadProgressChangedEventArgs e)
        {
            // Ignores the event data and redisplays the values last stored in jdtbfb and jdtmsg.
            // int.Parse throws if jdtbfb is null or not numeric.
            progressBar1.Value = int.Parse(jdtbfb);
            lbl_pro.Text = jdtbfb.ToString() + "%";
            lbl_detail.Text = string.Format("{0}   {1} % complete...", this.jdtmsg, this.jdtbfb);
        }

        /// <summary>
        /// 下载进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadProgressCallback(Object sender, DownloadProgressChangedEventArgs e)
        {
            // Displays the operation identifier, and the transfer progress.
            progressBar1.Value = e.ProgressPercentage;
            lbl_pro.Text = e.ProgressPercentage.ToString() + "%";
            // The operation label is taken from e.UserState, which must be a string or null for
            // the cast to succeed.
            lbl_detail.Text = string.Format("{0}    downloaded {1} of {2} bytes. {3} % complete...",
                (string)e.UserState,
                e.BytesReceived,
                e.TotalBytesToReceive,
                e.ProgressPercentage);
        }

        /// <summary>
        /// Runs the whole upload on the UI thread: device check, the native upfile call, an
        /// asynchronous WebClient upload, and a synchronous encrypted POST. Progress is pushed
        /// through jdtmsg and jdtbfb at fixed steps from 10 to 80 and above, and messages collected
        /// in sbmsg are shown once at the end.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            button1.Enabled = false;
            progressBar1.Value = 0;
            lbl_pro.Text = "0%";
            lbl_detail.Text = string.Format("正在传输数据，请稍候......");
            StringBuilder sbmsg = new StringBuilder();
           
            string state = "-1";
            int statecode = 0;
            string httpurl = "";
            try
            {
                lbl_detail.Text = "请勿关闭窗口！正在传输数据，请稍候......";
                jdtmsg = "正在传输数据，请稍候......";
                // Setting jdtbfb immediately moves the bar and rewrites the labels, so each jdtbfb
                // assignment in this method acts as a progress step.
                jdtbfb = "10";
                state = cbj.hs_state(5).ToString();


                jdtmsg = "正在传输数据，请稍候......";
                switch (state)
                {
                    case "119":
                        lbl_detail.Text = "未测到抄表机,请检查抄表机是否能够正确通信！";
                        sbmsg.AppendLine("未测到抄表机");
                        break;
                    default:
                        if (state != "-1" && int.TryParse(state, out statecode))
                        {
                            if (webClient.IsBusy)
                            {
                                webClient.CancelAsync();
                            }
                            jdtmsg = "正在传输数据，请稍候......";
                            jdtbfb = "30";
                            webClient.UploadProgressChanged -= new UploadProgressChangedEventHandler(webClient_UploadProgressChanged);
                            webClient.UploadProgressChanged += new UploadProgressChangedEventHandler(webClient_UploadProgressChanged);
                            string ToUpLoadUrl = txtAddress.Text.Trim();
                            if (!txtAddress.Text.Trim().Contains("http://"))
                            {
                                ToUpLoadUrl = "http://";
                            }
                            if (ToUpLoadUrl == "http://")
                            {
                                MessageBox.Show("请输入当前访问域名!");
                            }
                            else
                            {
                                if (!ToUpLoadUrl.EndsWith("/"))
                                {
                                    ToUpLoadUrl = ToUpLoadUrl + "/";
                                }
                                // httpurl keeps the base address with its trailing slash, so
                                // uploadcbj.aspx can be appended for the second, encrypted
                                // request.
                                httpurl = ToUpLoadUrl;
                                ToUpLoadUrl = ToUpLoadUrl + "UpLoad/" + GetMacAddress().Trim() + "/" + "quavatro.DBF";
                                try
                                {
                                    jdtmsg = "正在传输数据，请稍候......";
                                    jdtbfb = "40";
                                    #region 上传连接
                                    string upname = "C:\\QUAVATRO\\quavatro.DBF";
                                    // The HTTP part runs only when this native call returns 1, and
                                    // both uploads then read the same local DBF path.
                                    int upvalue = upfile(0, upname);
                                    if (upvalue == 1)
                                    {
                                        jdtmsg = "正在传输数据，请稍候......";
                                        jdtbfb = "50";
                                        webClient.UploadFileCompleted -= new UploadFileCompletedEventHandler(webClient_UploadFileCompleted);
                                        webClient.UploadFileCompleted += new UploadFileCompletedEventHandler(webClient_UploadFileCompleted);
                                        try
                                        {
                                            // Starts the plain upload in the background and
                                            // returns at once. The encrypted request below then
                                            // opens the same file for reading while that upload
                                            // may still be running.
                                            webClient.UploadFileAsync(new Uri(ToUpLoadUrl), "POST", "C:\\QUAVATRO\\quavatro.DBF");
                                            lbl_detail.Text = "请勿关闭窗口！正在传输数据，请稍候......";
                                            #region 隐藏方式上传
                                            string upfile = "C:\\QUAVATRO\\quavatro.DBF";

                                            //新建文件流
                                            FileInfo fileinfo = new FileInfo(upfile);
                                            long data_length = fileinfo.Length;
                                            // Takes the text after the last backslash, here
                                            // "quavatro.DBF", to send as the FileName query
                                            // parameter.
                                            string file_name = upfile.Substring(upfile.LastIndexOf("\\") + 1);

                                            jdtmsg = "正在传输数据，请稍候......";
                                            jdtbfb = "60";
                                            //新建http连接
                                            HttpWebRequest upload_request = (HttpWebRequest)WebRequest.Create(string.Format("{0}?FileName={1}&FileLength={2}&yhbh={3}&mac={4}", httpurl + "uploadcbj.aspx", file_name, data_length.ToString(), lbczrid.Text.Trim(),mac.Trim()));

                                            upload_request.Method = "POST";
                                            upload_request.ContentType = "application/octet-stream"; //设置最终的内容类型
                                            // DESCryptoServiceProvider pads with PKCS7 by default,
                                            // which always adds 1 to 8 bytes to reach a multiple
                                            // of 8. For example, 100 bytes gives 4 + 100 = 104,
                                            // and 96 bytes gives a full extra block, 8 + 96 = 104.
                                            // The declared length therefore matches what the
                                            // CryptoStream writes.
                                            upload_request.ContentLength = (8 - data_length % 8) + data_length;

                                            //写入触发请求
                                            Stream upload_output = upload_request.GetRequestStream();
                                            byte[] key = Encoding.ASCII.GetBytes("KEY-HERE");           //设置加密密钥
                                            byte[] IV = { 1, 2, 3, 4, 5, 6, 7, 8 };            //设置加密密钥的偏移数据
                                            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
                                            // Everything written to cryptStream is encrypted in
                                            // 8-byte DES blocks before it reaches the request
                                            // stream. The final padded block is emitted only when
                                            // the stream is closed.
                                            CryptoStream cryptStream = new CryptoStream(upload_output, cryptoProvider.CreateEncryptor(key, IV), CryptoStreamMode.Write);

                                            // The read buffer holds 4095 bytes. CryptoStream
                                            // buffers any partial block between writes, so the
                                            // chunk size does not have to be a multiple of 8.
                                            int bufferSize = 4096 - 1;                          //每次上传BLOCK长度

                                            byte[] formItemBuffer = new byte[bufferSize];       //用于缓冲块的BUFFER

                                            //打开文件流
                                            jdtmsg = "正在传输数据，请稍候......";
                                            jdtbfb = "70";
                                            FileStream up_fs = new FileStream(upfile, FileMode.Open, FileAccess.Read);
                                            int uplen = 0;
                                            uplen = up_fs.Read(formItemBuffer, 0, formItemBuffer.Length);
                                            while (uplen != 0)
                                            {
                                                cryptStream.Write(formItemBuffer, 0, uplen);  //直接写文件内容至请求流
                                                //把创建的文件流内容发送到服务器上
                                                uplen = up_fs.Read(formItemBuffer, 0, formItemBuffer.Length);
                                            }

                                            jdtmsg = "正在传输数据，请稍候......";
                                            jdtbfb = "75";
                                            // Closing the crypto stream first flushes the final
                                            // padded block. Without it the body would fall short
                                            // of ContentLength and the request could not complete.
                                            // The request stream must then be closed before
                                            // GetResponse is called.
                                            cryptStream.Close();
                                            upload_output.Close();
                                            up_fs.Close();

                                            //写入创建响应
                                            HttpWebResponse upload_response = (HttpWebResponse)upload_request.GetResponse();
                                            String resp = "";
                                            // A response without a declared length reports -1 and
                                            // is closed without being read. The cast to int
                                            // assumes the body is smaller than 2 GB.
                                            int StateLen = (int)upload_response.ContentLength;
                                            jdtmsg = "正在传输数据，请稍候......";
                                            jdtbfb = "80";
                                            if (StateLen > 0)
                                            {
                                                Stream respStream = upload_response.GetResponseStream();
                                                Byte[] respBytes = new Byte[upload_response.ContentLength];
                                                // One Read call fills up to StateLen bytes. The
                                                // bytes are then decoded as UTF-8 into a char array
                                                // of the same size, and the chars are appended one
                                                // by one into resp.
                                                respStream.Read(respBytes, 0, StateLen);
                                                upload_response.Close();
                                                char[] chars = new char[upload_response.ContentLength];
                                                Decoder d = Encoding.UTF8.GetDecoder();
                                                d.GetChars(respBytes, 0, respBytes.Length, chars, 0);
                                                foreach (char c in chars)
                                                    resp += c;
                                                jdtmsg = "正在传输数据，请稍候......";
                                                // The step grows by one percent for every 20
                                                // response bytes, capped at 100. For example, 100
                                                // bytes gives 80 + 5 = 85, and 500 bytes gives 105,
                                                // which is capped to 100 so it stays inside the
                                                // bar's range.
                                                jdtbfb = Math.Min(100, 80 + StateLen / 20).ToString();
                                            }
                                            else
                                            {
                                                upload_response.Close();
                                            }
                                            #endregion
                                            lbl_detail.Text = "上传抄表机数据成功！";
                                            sbmsg.AppendLine("上传抄表机数据成功！");
                                        }
                                        catch (Exception ex)
                                        {
                                            lbl_detail.Text = "上传抄表机数据失败！请重试！原因：" + ex.Message;
                                            sbmsg.AppendLine("上传抄表机数据失败！请重试！原因：" + ex.Message);
                                        }
                                    }
                                    else
                                    {
                                        lbl_detail.Text = "上传抄表机数据失败！请重试！";
                                        sbmsg.AppendLine("上传抄表机数据失败！请重试！");
                                    }
                                    #endregion
                                }
                                catch (Exception ex)
                                {
                                    lbl_detail.Text = "生成临时文件失败!具体原因为：【" + ex.Message.ToString() + "】";
                                    MessageBox.Show("生成临时文件失败!具体原因为：【" + ex.Message.ToString() + "】");
                                }
                            }
                        }
                        else
                        {
                            lbl_detail.Text = "初始化错误【当指定的串口不能够被打开时返回此错误/或抄表机驱动选择错误/或抄表机上为选中通讯状态】或其他原因:" + state;
                            sbmsg.AppendLine("初始化错误【当指定的串口不能够被打开时返回此错误/或抄表机驱动选择错误/或抄表机上为选中通讯状态】或其他原因:" + state);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                lbl_detail.Text = "检测抄表机的时候出现错误：[请确保已安装抄表机插件],提示如下：" + ex.Message.ToString();
                sbmsg.AppendLine("检测抄表机的时候出现错误：[请确保已安装抄表机插件],提示如下：" + ex.Message.ToString());
            }
            button1.Enabled = true;
            // Any collected message, whether success or failure, is shown in one message box after
            // the button has been enabled again.
            if (sbmsg.ToString().Trim() != "")
            {
                MessageBox.Show(sbmsg.ToString());
            }
        }
        /// <summary>
        /// Carries the caption and the delay in milliseconds to the thread-pool closer, because
        /// WaitCallback takes only one object argument.
        /// </summary>
        class CloseState
        {
            private int _Timeout = 0;

            public int Timeout
            {
                get { return _Timeout; }
            }

            private string _Caption = "";

            public string Caption
            {
                get { return _Caption; }
            }

            public CloseState(string caption, int timeout)
            {
                _Timeout = timeout;
                _Caption = caption;
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread: it waits the given delay, then ends the dialog whose title
        /// matches the caption. If the user has already closed the box, FindWindow returns zero and
        /// nothing happens, unless another window has the same title.
        /// </summary>
        private void CloseMessageBox(object state)
        {
            CloseState s = state as CloseState;

            Thread.Sleep(s.Timeout);

            IntPtr winHandle = FindWindow(null, s.Caption);

            if (winHandle != IntPtr.Zero)
            {
                IntPtr result;
                EndDialog(winHandle, out result);
            }
        }
        /// <summary>
        /// The closer is queued before the call because MessageBox.Show blocks this thread until
        /// the box closes. For example, a 2000 ms timeout closes the box about two seconds after it
        /// opens, unless the user dismisses it first.
        /// </summary>
        public void ShowMessageBoxTimeout(string text, string caption, MessageBoxButtons buttons, int timeout)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(CloseMessageBox), new CloseState(caption, timeout));
            MessageBox.Show(text, caption, buttons);
        }
        private long _dwn;

        private long _total;

        /// <summary>
        /// Set to 1 after the first completed download and back to 0 on every download click, so it
        /// acts as a run-once flag for DownOver.
        /// </summary>
        private long _dwncount;
        private void SendFileToServer()
        {
            MessageBox.Show("示例软件公司");
        }
        /// <summary>
        /// The setter also writes the hidden txtAddress label, and the click handlers read the
        /// address only from that label, so the address must be assigned through this property.
        /// </summary>
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
                txtAddress.Text = value;
            }
        }
        public string cbjloginname
        {
            get
            {
                return _cbjloginname;
            }
            set
            {
                _cbjloginname = value;
                textId.Text = value;
            }
        }

        /// <summary>
        /// The setter parses the value as an integer for the progress bar, so non-numeric text
        /// throws, and so does a value outside 0–100, the bar's range as laid out. It also rewrites
        /// lbl_detail with the current jdtmsg text followed by an ellipsis, so the message must be
        /// set first.
        /// </summary>
        public string jdtbfb
        {
            get
            {
                return _bfb;
            }
            set
            {
                _bfb = value;
                progressBar1.Value = int.Parse(_bfb);
                lbl_pro.Text = _bfb.ToString() + "%";
                lbl_detail.Text = string.Format(_msg + "……");
            }
        }

        /// <summary>
        /// Even the getter writes _msg back into lbl_detail, so reading this property changes what
        /// the user sees.
        /// </summary>
        public string jdtmsg
        {
            get
            {
                lbl_detail.Text = _msg;
                return _msg;
            }
            set
            {
                _msg = value;
                lbl_detail.Text = _msg;
            }
        }

        public string errortimes
        {
            get
            {
                return _errortimes;
            }
            set
            {
                if (value == null)
                {
                    value = "0";
                }
                _errortimes = value;
            }
        }

        /// <summary>
        /// The getter reapplies the button visibility for modes "1" and "2" on every read. Mode "1"
        /// in the setter also moves button1 to (161, 128), the slot where the hidden download
        /// button would otherwise sit.
        /// </summary>
        public string cbjbtnshow
        {
            get
            {
                string val = _cbjbtnshow;
                switch (val)
                {
                    case "1":
                        button1.Visible = true;
                        btn_down.Visible = false;
                        break;
                    case "2":
                        button1.Visible = false;
                        btn_down.Visible = true;
                        break;
                }
                return val;

            }
            set
            {
                if (value == "1")
                {
                    button1.Visible = true;
                    btn_down.Visible = false;
                    button1.Left = 161;
                    button1.Top = 128;
                }
                else if (value == "2")
                {
                    button1.Visible = false;
                    btn_down.Visible = true;
                }
                _cbjbtnshow = value;
            }
        }

        /// <summary>
        /// The login id goes into the hidden lbczrid label, which the encrypted upload sends as the
        /// yhbh query parameter.
        /// </summary>
        public string cbjloginid
        {
            get
            {
                return _cbjloginid;
            }
            set
            {
                _cbjloginid = value;
                lbczrid.Text = value;
            }
        }

        /// <summary>
        /// Reports both option bits as supported. It enables the caller bit for the two dispatch
        /// interfaces and the data bit for the three persistence interfaces. Any other interface ID
        /// returns E_NOINTERFACE and leaves pdwEnabledOptions unchanged.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref System.Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int Rslt = E_FAIL;
            string strGUID = riid.ToString("B").ToUpper();
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    Rslt = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    Rslt = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    Rslt = E_NOINTERFACE;
                    break;
            }
            return Rslt;
        }
        /// <summary>
        /// Accepts a request only when the masked options equal exactly the one bit for that
        /// interface group. For example, for the dispatch interfaces, mask 3 with options 1 gives 1
        /// and returns S_OK, while options 3 gives 3 and returns E_FAIL.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref System.Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int Rslt = E_FAIL;
            string strGUID = riid.ToString("B").ToUpper();
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) & (_fSafeForScripting == true))
                        Rslt = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) & (_fSafeForInitializing == true))
                        Rslt = S_OK;
                    break;
                default:
                    Rslt = E_NOINTERFACE;
                    break;
            }
            return Rslt;
        }
        /// <summary>
        /// Bytes received so far, as last reported by the download progress handler. DownOver
        /// compares it with total.
        /// </summary>
        private long dwn
        {
            get
            {
                return _dwn;
            }
            set
            {
                _dwn = value;
            }
        }

        /// <summary>
        /// Expected download size as reported by the WebClient; -1 when the server gives no length.
        /// </summary>
        private long total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }

        private long dwncount
        {
            get
            {
                return _dwncount;
            }
            set
            {
                _dwncount = value;
            }
        }
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.Label lblSpeed;
        private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textId;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbmsg;
        private System.Windows.Forms.Label lbl_pro;
        private System.Windows.Forms.Button btn_cancel;
        private System.Windows.Forms.Button btn_down;
        private System.Windows.Forms.Label lbl_detail;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Invisible labels used as storage: lbczrid holds the login id and txtAddress holds the
        /// server base URL, and both click handlers read them.
        /// </summary>
        private System.Windows.Forms.Label lbczrid;
        private System.Windows.Forms.Label txtAddress;
    }
}
