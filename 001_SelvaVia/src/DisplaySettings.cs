using System;

namespace SelvaVia
{
    public static class DisplaySettings
    {
        /// <summary>
        /// Device pixels per WPF unit of the screen, e.g. 1.25 at 120 dpi.
        /// </summary>
        public static double Scaling
        {
            get
            {
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    return g.DpiX / 96.0;
                }
            }
        }
    }
}
