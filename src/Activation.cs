using System;
using System.Diagnostics;
using System.IO;
using std;

internal partial class Module1
{
    // Quiet mode: dbb checks without warning and without trying to activate.
    internal static bool zl;

    // The most days left over the accepted products, -1 when none is licensed.
    internal unsafe static int dba(ActivateCheck* self, bool showWarning)
    {
        int daysLeft = -1;
        for (int* product = *(int**)self; product != *(int**)((byte*)self + 8); product += 2)
        {
            daysLeft = Math.Max(daysLeft, LicenseServer.DaysLeft(product[0], product[1]));
        }
        if (daysLeft == -1 && showWarning)
        {
            Console.Error.WriteLine("Warning: this program is not licensed.");
        }
        return daysLeft;
    }

    internal unsafe static bool dan(ActivateCheck* self)
    {
        for (int* product = *(int**)self; product != *(int**)((byte*)self + 8); product += 2)
        {
            if (LicenseServer.Activate(product[0], product[1]))
            {
                return true;
            }
        }
        return false;
    }

    internal unsafe static ActivationReturnValue dbc(ActivateCheck* self)
    {
        return day(self, true, true) ? ActivationReturnValue.NotActivated : ActivationReturnValue.Activated;
    }

    internal unsafe static ActivationReturnValue dbd(ActivateCheck* self)
    {
        return dba(self, false) == -1 ? ActivationReturnValue.NotActivated : ActivationReturnValue.Activated;
    }

    internal unsafe static bool dnl(ActivationRegEntry* lhs, ActivationRegEntry* rhs)
    {
        return dkv((cg*)lhs, (cg*)rhs) && dkv((cg*)((byte*)lhs + 32), (cg*)((byte*)rhs + 32));
    }

    // Fills the template from the program's folder and writes it under the same file name to the
    // temp folder; null when the template is missing.
    internal static string CreateModifiedActivationHTMLPage(string template, string name, string version, string serial, string company, string email, string faxPage, string emailPage, string actcode)
    {
        string templatePath = Path.Combine(AppContext.BaseDirectory, template);
        if (!File.Exists(templatePath))
        {
            return null;
        }
        string page = File.ReadAllText(templatePath)
            .Replace("%NAME%", name)
            .Replace("%VERSION%", version)
            .Replace("%SERIAL%", serial)
            .Replace("%COMPANY%", company)
            .Replace("%EMAIL%", email)
            .Replace("%FAXPAGE%", faxPage)
            .Replace("%EMAILPAGE%", emailPage)
            .Replace("%ACTCODE%", actcode);
        string pagePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(template));
        File.WriteAllText(pagePath, page);
        return pagePath;
    }

    // Opens the page with the desktop's browser.
    internal static bool ShowWebPage(string url, bool initial)
    {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        return true;
    }
}
