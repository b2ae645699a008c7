/*
 * Exercises the activation code against a LicenseServer whose DaysLeft always answers -1 and whose
 * Activate always answers false. One test builds a check holding two products and expects the day
 * check to pass and both activation attempts to report NotActivated. A second test expects cze to
 * tell registry entries apart by name or by value. The last test writes the registration pages
 * from a template into the temp folder, with PATH deciding whether a page can be shown.
 */
using System;
using System.IO;
using std;
using Xunit;

public unsafe class ActivationTests
{
    [Fact]
    public void ActivationCheckFindsNoLicenceThroughTheRefusingServer()
    {
        ActivateCheck* check = stackalloc ActivateCheck[1];
        new Span<byte>(check, 24).Clear();
        // dci copies the pair into the check's product list, so rewriting product[0] to 8 adds a
        // second entry (8, 1) and leaves (7, 1) as it was.
        int* product = stackalloc int[] { 7, 1 };
        Module1.dci((fo*)check, (ProgInfo.ValidProductAndLevel*)product);
        product[0] = 8;
        Module1.dci((fo*)check, (ProgInfo.ValidProductAndLevel*)product);

        // Standard error is swapped for a StringWriter to catch warnings. The finally block puts
        // the old writer back and frees the product list even when an assert fails.
        TextWriter error = Console.Error;
        StringWriter warnings = new StringWriter();
        Console.SetError(warnings);
        try
        {
            // Only the call with both flags true is expected to write anything to standard error.
            Assert.True(Module1.day(check, false, false));
            Assert.Equal("", warnings.ToString());
            Assert.True(Module1.day(check, true, true));
            Assert.NotEqual("", warnings.ToString());
            // Both values of zl must still give NotActivated.
            Module1.zl = true;
            Assert.Equal(ActivationReturnValue.NotActivated, Module1.dbb(check));
            Module1.zl = false;
            Assert.Equal(ActivationReturnValue.NotActivated, Module1.dbb(check));
        }
        finally
        {
            Console.SetError(error);
            Module1.dal((ProgInfo*)check);
        }
    }

    [Fact]
    public void RegistryEntriesDifferInNameOrValue()
    {
        // Each entry spans 64 bytes, with a name string at offset 0 and a value string at 32.
        // Entry 1 differs from entry 0 only in its value, and entry 2 only in its name.
        ActivationRegEntry* entries = stackalloc ActivationRegEntry[3];
        new Span<byte>(entries, 192).Clear();
        for (int i = 0; i < 3; i++)
        {
            Module1.ddc((cg*)(entries + i), Read.Ansi(i == 2 ? "Serial" : "Key"));
            Module1.ddc((cg*)((byte*)(entries + i) + 32), Read.Ansi(i == 1 ? "other" : "value"));
        }
        // cze answers false for an entry compared with itself, and true when either the name or
        // the value differs.
        Assert.False(Module1.cze(entries, entries));
        Assert.True(Module1.cze(entries, entries + 1));
        Assert.True(Module1.cze(entries, entries + 2));
    }

    [Fact]
    public void ActivationPagesAreFilledAndLinkedAndAMissingTemplateShowsNothing()
    {
        string path = Environment.GetEnvironmentVariable("PATH");
        string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
        try
        {
            // With no browser on PATH, showing a page would throw.
            Environment.SetEnvironmentVariable("PATH", AppContext.BaseDirectory);
            Module1.CreateAndShowActivationHTMLPage("missing.html", "Ann Smith", "2.1", "SN-0001", "Acme", "ann@example.com", "ACT-42");
            // A template that isn't found leaves no page in the temp folder.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "missing.html")));

            // The stubs folder, four directories above the test binaries, goes ahead of the normal
            // PATH, joined with the Unix separator ':'.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
            Module1.CreateAndShowActivationHTMLPage("registerproduct.html", "Ann Smith", "2.1", "SN-0001", "Acme", "ann@example.com", "ACT-42");
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
        string main = File.ReadAllText(Path.Combine(Path.GetTempPath(), "registerproduct.html"));
        Assert.Contains("href=\"registerproductfax.html\"", main);
        Assert.Contains("href=\"registerproductemail.html\"", main);
        foreach (string page in new[] { "registerproduct.html", "registerproductfax.html", "registerproductemail.html" })
        {
            string text = File.ReadAllText(Path.Combine(Path.GetTempPath(), page));
            foreach (string value in new[] { "Ann Smith", "2.1", "SN-0001", "Acme", "ann@example.com", "ACT-42" })
            {
                Assert.Contains(value, text);
            }
            Assert.DoesNotContain("%", text);
        }
        Assert.True(Module1.daf("registerproduct.html", true));
    }
}
