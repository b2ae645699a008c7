using System;
using System.IO;
using std;

// Runs the activation check for one product, then creates and shows the activation pages.
// Arguments: name, version, serial, company, e-mail, activation code.
internal static class Example
{
    private static unsafe void Main(string[] args)
    {
        if (args.Length != 6)
        {
            Console.Error.WriteLine("usage: Example NAME VERSION SERIAL COMPANY EMAIL ACTCODE");
            Environment.Exit(2);
        }
        ActivateCheck* check = stackalloc ActivateCheck[1];
        new Span<byte>(check, 24).Clear();
        int* product = stackalloc int[] { 1, 1 };
        Module1.dci((fo*)check, (ProgInfo.ValidProductAndLevel*)product);
        bool notLicensed = Module1.day(check, true, true);
        Console.WriteLine(notLicensed ? "not licensed" : "licensed");
        Module1.dal((ProgInfo*)check);

        Module1.CreateAndShowActivationHTMLPage("registerproduct.html", args[0], args[1], args[2], args[3], args[4], args[5]);
        Console.WriteLine("activation pages: " + Path.Combine(Path.GetTempPath(), "registerproduct.html"));
    }
}
