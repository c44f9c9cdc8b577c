// The example host: does what the web page does for the control, and no more.
// Usage: Example.exe Url cbjloginname cbjloginid cbjbtnshow
using System;
using System.Windows.Forms;
using TORVEBEX;

static class Program
{
    const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
    const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 2;

    [STAThread]
    static void Main(string[] args)
    {
        var form = new Form { Text = "TORVEBEX", Width = 560, Height = 260 };
        var control = new torvebex { Dock = DockStyle.Fill };
        form.Controls.Add(control);

        // The browser asks whether the control is safe for scripting and for initialising.
        var safety = (AxMyControl)control;
        Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
        Guid propertyBag = new Guid("37D84F60-42CB-11CE-8135-00AA004BB851");
        Console.WriteLine("safe for scripting: " + Answer(safety.SetInterfaceSafetyOptions(ref dispatch, INTERFACESAFE_FOR_UNTRUSTED_CALLER, INTERFACESAFE_FOR_UNTRUSTED_CALLER)));
        Console.WriteLine("safe for initialising: " + Answer(safety.SetInterfaceSafetyOptions(ref propertyBag, INTERFACESAFE_FOR_UNTRUSTED_DATA, INTERFACESAFE_FOR_UNTRUSTED_DATA)));

        // The page's <param>s.
        control.Url = args.Length > 0 ? args[0] : "";
        control.cbjloginname = args.Length > 1 ? args[1] : "";
        control.cbjloginid = args.Length > 2 ? args[2] : "";
        control.cbjbtnshow = args.Length > 3 ? args[3] : "";
        Application.Run(form);
    }

    static string Answer(int hresult)
    {
        return hresult == 0 ? "S_OK" : "0x" + hresult.ToString("X8");
    }
}
