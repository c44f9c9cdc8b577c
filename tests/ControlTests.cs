/*
 * Unit tests that drive the control through Host on its UI thread, then read its child controls
 * back by name. They check that page parameters fill the login fields and pick between the upload
 * and download buttons, and that IObjectSafety answers differ per interface ID. They also check
 * that jdtbfb and jdtmsg move the progress bar and detail line, and that GetMacAddress returns the
 * first adapter's address.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Xunit;

namespace TORVEBEX.Tests
{
    public class ControlTests
    {
        private static readonly Guid IDispatch = new Guid("00020400-0000-0000-C000-000000000046");
        private static readonly Guid IPersistPropertyBag = new Guid("37D84F60-42CB-11CE-8135-00AA004BB851");
        /// <summary>
        /// Option bits as IObjectSafety defines them: 1 marks safe for untrusted callers and 2 safe
        /// for untrusted data. S_OK is the zero HRESULT.
        /// </summary>
        private const int CALLER = 1, DATA = 2, S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005), E_NOINTERFACE = unchecked((int)0x80004002);

        [Fact]
        public void PageParametersReachTheControl()
        {
            Host.Run(host =>
            {
                host.Control.cbjloginname = "张三";
                host.Control.cbjloginid = "007";
                host.Control.cbjbtnshow = "1";
                Assert.Equal("张三", host.Find<TextBox>("textId").Text);
                Assert.Equal("007", host.Find<Label>("lbczrid").Text);
                Assert.True(host.Find<Button>("button1").Visible);
                Assert.False(host.Find<Button>("btn_down").Visible);
                Assert.NotNull(host.Find<Button>("button1").BackgroundImage);

                // Switching cbjbtnshow from "1" to "2" swaps the buttons, so the setter must hide
                // button1 again as well as show btn_down.
                host.Control.cbjbtnshow = "2";
                Assert.False(host.Find<Button>("button1").Visible);
                Assert.True(host.Find<Button>("btn_down").Visible);
            });
        }

        [Fact]
        public void SafeForScriptingAndInitialising()
        {
            Host.Run(host =>
            {
                var safety = (AxMyControl)host.Control;
                Guid riid = IDispatch;
                int supported = 0, enabled = 0;
                Assert.Equal(S_OK, safety.GetInterfaceSafetyOptions(ref riid, ref supported, ref enabled));
                Assert.Equal(CALLER | DATA, supported);
                Assert.Equal(CALLER, enabled);
                Assert.Equal(S_OK, safety.SetInterfaceSafetyOptions(ref riid, CALLER, CALLER));
                // For IDispatch only the caller bit is accepted; asking it to enable the data bit
                // answers E_FAIL.
                Assert.Equal(E_FAIL, safety.SetInterfaceSafetyOptions(ref riid, DATA, DATA));

                riid = IPersistPropertyBag;
                Assert.Equal(S_OK, safety.GetInterfaceSafetyOptions(ref riid, ref supported, ref enabled));
                Assert.Equal(DATA, enabled);
                Assert.Equal(S_OK, safety.SetInterfaceSafetyOptions(ref riid, DATA, DATA));

                // An interface ID the control does not know gets E_NOINTERFACE from both Get and
                // Set.
                riid = Guid.NewGuid();
                Assert.Equal(E_NOINTERFACE, safety.GetInterfaceSafetyOptions(ref riid, ref supported, ref enabled));
                Assert.Equal(E_NOINTERFACE, safety.SetInterfaceSafetyOptions(ref riid, CALLER, CALLER));
            });
        }

        [Fact]
        public void ProgressFollowsThePage()
        {
            Host.Run(host =>
            {
                host.Control.jdtmsg = "正在传输数据";
                host.Control.jdtbfb = "42";
                Assert.Equal(42, host.Find<ProgressBar>("progressBar1").Value);
                Assert.Equal("42%", host.Find<Label>("lbl_pro").Text);
                Assert.Contains("正在传输数据", host.Detail);
            });
        }

        [Fact]
        public void MacAddressIsTheFirstAdaptersWithoutColons()
        {
            // PhysicalAddress.ToString writes the bytes as hex with no separators. Empty and
            // all-zero addresses are skipped by trimming '0', so the first real adapter is
            // expected.
            string first = NetworkInterface.GetAllNetworkInterfaces()
                .Select(adapter => adapter.GetPhysicalAddress().ToString())
                .First(address => address.Trim('0') != "");
            Host.Run(host => Assert.Equal(first, host.Control.GetMacAddress()));
        }
    }
}
