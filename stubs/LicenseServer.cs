// Stand-in for the licence server, which can't be had here. It always refuses: no product has
// days left, and no activation goes through.
internal static class LicenseServer
{
    internal static int DaysLeft(int product, int level)
    {
        return -1;
    }

    internal static bool Activate(int product, int level)
    {
        return false;
    }
}
