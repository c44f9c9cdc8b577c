/*
 * Integration tests that click the control's download and upload buttons, then check the files,
 * message boxes, detail lines and HTTP requests that result. Each test gets a fresh temp folder
 * holding a handset folder, whose path goes into JB8800_HANDSET, and a site folder. The site
 * folder is served by WebSite.exe, run under mono on a free loopback port. A background thread
 * collects the server's request lines so tests can assert exactly which requests were made.
 * Dispose kills the server and removes the folders and the local DBF.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace TORVEBEX.Tests
{
    /// <summary>
    /// The download and the upload through the control's buttons, with the handset's memory in a
    /// folder of its own and the web-site stand-in run as the README starts it.
    /// </summary>
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// A fixed path shared by all tests; the constructor and Dispose both delete it, so a file
        /// left by one test cannot satisfy the next.
        /// </summary>
        private const string LocalFile = "C:\\QUAVATRO\\quavatro.DBF";
        private readonly string work = Path.Combine(Path.GetTempPath(), "torvebex-" + Guid.NewGuid().ToString("N"));
        private readonly string handset, site, url;
        private readonly int port;
        private readonly Process server;
        private readonly List<string> requests = new List<string>();

        public TransferTests()
        {
            handset = Directory.CreateDirectory(Path.Combine(work, "handset")).FullName;
            site = Directory.CreateDirectory(Path.Combine(work, "site")).FullName;
            File.Delete(LocalFile);
            Environment.SetEnvironmentVariable("JB8800_HANDSET", handset);

            port = FreePort();
            url = "http://127.0.0.1:" + port + "/";
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebSite.exe");
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + site + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Blocks until the server prints its first line, so no click happens before the
            // listener has started; that line is not a request and is not collected.
            server.StandardOutput.ReadLine(); // listening on …
            // Reads until the server exits; the lock guards requests, which this thread appends to
            // while the test thread copies it through Requests().
            new Thread(() =>
            {
                // The server writes each request it handles on a line of its own, details indented.
                for (string line; (line = server.StandardOutput.ReadLine()) != null;)
                    lock (requests) if (!line.StartsWith(" ")) requests.Add(line);
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Environment.SetEnvironmentVariable("JB8800_HANDSET", null);
            Directory.Delete(work, true);
            File.Delete(LocalFile);
        }

        /// <summary>
        /// Binding port 0 makes the OS choose an unused loopback port, which is read back and
        /// released for the server to bind.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        private string[] Requests()
        {
            lock (requests) return requests.ToArray();
        }

        private string ServerFile(string mac)
        {
            return Path.Combine(site, "UpLoad", mac, "quavatro.DBF");
        }

        /// <summary>
        /// Seeding Random with the length makes the content repeatable, so Data(5000) gives the
        /// same bytes on every run.
        /// </summary>
        private static byte[] Data(int length)
        {
            var data = new byte[length];
            new Random(length).NextBytes(data);
            return data;
        }

        [Fact]
        public void DownloadPutsTheServersFileOnTheHandset()
        {
            byte[] data = Data(5000);
            Host.Run(host =>
            {
                string mac = host.Control.GetMacAddress();
                Directory.CreateDirectory(Path.GetDirectoryName(ServerFile(mac)));
                File.WriteAllBytes(ServerFile(mac), data);
                host.Control.Url = url;
                host.CloseBoxes = false; // the notices must close by themselves
                host.Click("btn_down");
                Assert.StartsWith("请勿关闭窗口！", host.Detail); // not done until the file is on the handset
                string onHandset = Path.Combine(handset, "quavatro.DBF");
                // Until pumps messages while it waits, so the control's work posted to this UI
                // thread can run; it gives up after 30 seconds.
                host.Until(() => File.Exists(onHandset) && host.Detail.StartsWith("下载抄表机数据成功"));
                Assert.Equal(data, File.ReadAllBytes(onHandset));
                Assert.Contains("临时文件生成成功！", host.Details);
                // Exactly one request is expected: a plain GET of UpLoad/{mac}/quavatro.DBF.
                Assert.Equal(new[] { "GET /UpLoad/" + mac + "/quavatro.DBF" }, Requests());
            });
        }

        [Fact]
        public void DownloadOfAFileTheServerLacksFails()
        {
            Host.Run(host =>
            {
                host.Control.Url = url;
                host.Click("btn_down");
                // CloseBoxes stays on here, so Host clicks the failure box away and records its
                // text.
                host.Until(() => host.Boxes.Count == 1);
                Assert.StartsWith("下载抄表机数据失败！原因：", host.Boxes[0]);
                Assert.DoesNotContain(host.Details, detail => detail.Contains("成功"));
            });
            Assert.False(File.Exists(Path.Combine(handset, "quavatro.DBF")));
        }

        [Fact]
        public void DownloadWithoutHandsetFetchesNothing()
        {
            // Removing the handset folder leaves the control with no handset. It must report that
            // before any request is made and before the local DBF is written.
            Directory.Delete(handset);
            Host.Run(host =>
            {
                host.Control.Url = url;
                host.Click("btn_down");
                // The assertion follows the click with no wait, so the box is shown and closed
                // while the click runs.
                Assert.Equal(new[] { "未测到抄表机！" }, host.Boxes);
                Assert.Contains("未测到抄表机", host.Detail);
            });
            Assert.Empty(Requests());
            Assert.False(File.Exists(LocalFile));
        }

        [Fact]
        public void UploadSendsTheHandsetsFileToTheServer()
        {
            byte[] data = Data(3001);
            File.WriteAllBytes(Path.Combine(handset, "quavatro.DBF"), data);
            Host.Run(host =>
            {
                string mac = host.Control.GetMacAddress();
                host.Control.Url = url;
                host.Control.cbjloginid = "007";
                host.Click("button1");
                // Two requests are expected: the DES-encrypted POST to uploadcbj.aspx and the
                // multipart POST of the file to UpLoad/{mac}.
                host.Until(() => Requests().Length == 2);
                Assert.Equal(new[] { "上传抄表机数据成功！" }, host.Boxes);
                Assert.Contains("上传抄表机数据成功！", host.Details);
                // FileLength carries the handset file's byte count, here 3001, and yhbh carries
                // cbjloginid.
                Assert.Contains("POST /uploadcbj.aspx?FileName=quavatro.DBF&FileLength=3001&yhbh=007&mac=" + mac, Requests());
                Assert.Contains("POST /UpLoad/" + mac + "/quavatro.DBF", Requests());
                Assert.Equal(data, File.ReadAllBytes(ServerFile(mac)));
            });
        }

        [Fact]
        public void UploadTakesAReplyLongerThan400Bytes()
        {
            // A site whose pages answer as an .aspx page does, with a page of some length.
            File.WriteAllBytes(Path.Combine(handset, "quavatro.DBF"), Data(10));
            // This listener answers every request with 1000 zero bytes, so reading the reply must
            // accept a body longer than 400 bytes and still report success.
            var page = new HttpListener();
            page.Prefixes.Add("http://127.0.0.1:" + FreePort() + "/");
            page.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = page.GetContext();
                        context.Request.InputStream.CopyTo(Stream.Null);
                        context.Response.Close(new byte[1000], false);
                    }
                }
                catch (Exception) { } // page.Stop() ends GetContext
            }) { IsBackground = true }.Start();
            try
            {
                Host.Run(host =>
                {
                    // Prefixes.First() is this listener's base URL, so both uploads go to it
                    // instead of WebSite.exe.
                    host.Control.Url = page.Prefixes.First();
                    host.Click("button1");
                    Assert.Equal(new[] { "上传抄表机数据成功！" }, host.Boxes);
                });
            }
            finally
            {
                page.Stop();
            }
        }

        /// <summary>
        /// Three cases, none of which may reach WebSite.exe. A valid URL with no handset file gives
        /// the failure message with no reason. A URL without a scheme gets a different message.
        /// Port 1 on loopback refuses the connection, and the message carries the reason.
        /// </summary>
        [Theory]
        [InlineData("http://127.0.0.1:{0}/", false, "^上传抄表机数据失败！请重试！$")]
        [InlineData("127.0.0.1:{0}/", true, "^请输入当前访问域名!$")]
        [InlineData("http://127.0.0.1:1/", true, "^上传抄表机数据失败！请重试！原因：.+")]
        public void UploadRefusedSendsNothing(string address, bool handsetHoldsFile, string message)
        {
            if (handsetHoldsFile)
                File.WriteAllBytes(Path.Combine(handset, "quavatro.DBF"), Data(10));
            Host.Run(host =>
            {
                host.Control.Url = string.Format(address, port);
                host.Click("button1");
                Assert.Matches(message, Assert.Single(host.Boxes));
            });
            Assert.Empty(Requests());
        }
    }
}
