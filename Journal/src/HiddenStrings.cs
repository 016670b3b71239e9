// Stand-in for the program's hidden string tables, which are not in the files: the window, the
// paginator and the dialogs ask them for their texts by number. The originals are hidden from the
// reader; these stand-ins decode nothing and give back no original text, only the number asked for
// (so that distinct numbers still give distinct strings).
using System.Globalization;

internal static class LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH
{
    internal static string AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}

internal static class OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM
{
    internal static class DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF
    {
        internal static string GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}

internal static class StringTable
{
    internal static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}

internal static class Localize
{
    internal static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>The text of a key of the table: here the key itself.</summary>
    internal static string GetText(string key)
    {
        return key;
    }
}

internal static class LocalizableStrings
{
    internal static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
