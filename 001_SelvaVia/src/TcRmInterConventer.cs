using System.Windows;

namespace SelvaVia
{
    /// <summary>
    /// Both members return null for any input.
    /// </summary>
    public static class TcRmInterConventer
    {
        public static string ToRM(string input)
        {
            return null;
        }

        public static string ToTC(string input)
        {
            return null;
        }
    }
}
