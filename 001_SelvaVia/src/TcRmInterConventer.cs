using System.Windows;

namespace SelvaVia
{
    /// <summary>
    /// The conversions of TCRMConventer under other names.
    /// </summary>
    public static class TcRmInterConventer
    {
        public static string ToRM(string input)
        {
            return TCRMConventer.ConvertToRM(input);
        }

        public static string ToTC(string input)
        {
            return TCRMConventer.ConvertToTC(input);
        }
    }
}
