// Stand-in for RisCaptureLib (own code written from this project's callers): screen capture with a drag-to-select window.
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace RisCaptureLib
{
    public class ScreenCaputredEventArgs : EventArgs
    {
        public ScreenCaputredEventArgs(BitmapSource bmp)
        {
            Bmp = bmp;
        }

        public BitmapSource Bmp { get; private set; }
    }

    public class ScreenCaputre
    {
        public event EventHandler<ScreenCaputredEventArgs> ScreenCaputred;
        public event EventHandler ScreenCaputreCancelled;

        /// <summary>
        /// 等待 delay 毫秒后截取主屏幕，让用户拖出一个矩形。单击不拖时，若给了 defaultSize（像素），
        /// 就以点击处为左上角取这个大小。Esc 或右键取消。
        /// </summary>
        public async void StartCaputre(int delay, Size? defaultSize)
        {
            await Task.Delay(delay);
            var win = new CaptureWindow(CaptureScreen(), defaultSize);
            if (win.ShowDialog() == true)
                ScreenCaputred?.Invoke(this, new ScreenCaputredEventArgs(win.Result));
            else
                ScreenCaputreCancelled?.Invoke(this, EventArgs.Empty);
        }

        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        static BitmapSource CaptureScreen()
        {
            // Device pixels per WPF unit of the screen.
            double scaling;
            using (var screenGraphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                scaling = screenGraphics.DpiX / 96.0;
            int width = (int)Math.Round(SystemParameters.PrimaryScreenWidth * scaling);
            int height = (int)Math.Round(SystemParameters.PrimaryScreenHeight * scaling);
            using (var bmp = new System.Drawing.Bitmap(width, height))
            {
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen(0, 0, 0, 0, bmp.Size);
                }
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    var source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    source.Freeze();
                    return source;
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
        }

        class CaptureWindow : Window
        {
            readonly BitmapSource screen;
            readonly Size? defaultSize;
            readonly Rectangle selection = new Rectangle { Stroke = Brushes.Red, StrokeThickness = 1, Fill = new SolidColorBrush(Color.FromArgb(40, 255, 255, 255)) };
            Point? start;

            public BitmapSource Result { get; private set; }

            public CaptureWindow(BitmapSource screen, Size? defaultSize)
            {
                this.screen = screen;
                this.defaultSize = defaultSize;
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;
                Topmost = true;
                Left = 0;
                Top = 0;
                Width = SystemParameters.PrimaryScreenWidth;
                Height = SystemParameters.PrimaryScreenHeight;
                Cursor = Cursors.Cross;
                var canvas = new Canvas { Background = new ImageBrush(screen) };
                canvas.Children.Add(selection);
                Content = canvas;
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                if (e.Key == Key.Escape)
                    DialogResult = false;
            }

            protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
            {
                DialogResult = false;
            }

            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
            {
                start = e.GetPosition(this);
                CaptureMouse();
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (start == null)
                    return;
                var rect = new Rect(start.Value, e.GetPosition(this));
                Canvas.SetLeft(selection, rect.X);
                Canvas.SetTop(selection, rect.Y);
                selection.Width = rect.Width;
                selection.Height = rect.Height;
            }

            protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
            {
                if (start == null)
                    return;
                ReleaseMouseCapture();
                double scaling = screen.PixelWidth / ActualWidth;
                var rect = new Rect(start.Value, e.GetPosition(this));
                start = null;
                var pixels = new Rect(rect.X * scaling, rect.Y * scaling, rect.Width * scaling, rect.Height * scaling);
                if ((pixels.Width < 1 || pixels.Height < 1) && defaultSize.HasValue)
                    pixels.Size = defaultSize.Value;
                pixels.Intersect(new Rect(0, 0, screen.PixelWidth, screen.PixelHeight));
                if (pixels.IsEmpty || (int)pixels.Width < 1 || (int)pixels.Height < 1)
                    return;
                var cropped = new CroppedBitmap(screen, new Int32Rect((int)pixels.X, (int)pixels.Y, (int)pixels.Width, (int)pixels.Height));
                cropped.Freeze();
                Result = cropped;
                DialogResult = true;
            }
        }
    }
}
