/*
 * Installs one PreviewKeyDown class handler on the Window type, so the shortcuts also work in
 * windows created after registration. A capture renders the window at its monitor DPI into a PNG
 * under Documents\ClubManager\Screenshots, named after the current view and the local time. The
 * manual is a .docx file next to the executable, opened through the shell. Failures in either path
 * are shown in message boxes rather than thrown.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace ClubManager.Helpers
{
    /// <summary>
    /// Helper para capturar pantallas de la aplicación.
    /// F12 → captura; F1 → abrir manual.
    /// </summary>
    public static class ScreenshotHelper
    {
        /// <summary>
        /// Guards against registering the class handler twice, which would run each shortcut twice
        /// per key press.
        /// </summary>
        private static bool _registered = false;

        public static void RegisterGlobalShortcuts()
        {
            if (_registered) return;
            _registered = true;
            // Class handlers cannot be unregistered, which is why the flag above matters. Because
            // it is a preview (tunnelling) event, the handler sees the key before the controls
            // inside the window.
            EventManager.RegisterClassHandler(
                typeof(Window),
                Keyboard.PreviewKeyDownEvent,
                new KeyEventHandler(OnGlobalKeyDown));
        }

        private static void OnGlobalKeyDown(object sender, KeyEventArgs e)
        {
            // sender is the Window instance the class handler fired for; any other sender is
            // ignored.
            if (sender is not Window window) return;

            switch (e.Key)
            {
                case Key.F1:
                    // F1 → Manual de usuario
                    OpenManual();
                    // Marking the event handled stops F1 from reaching controls in the window;
                    // keys other than F1 and F12 pass through untouched.
                    e.Handled = true;
                    break;

                case Key.F12:
                    // F12 → Captura de pantalla
                    string viewName = GetViewName(window);
                    CaptureWindow(window, viewName);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Looks for ClubManager_Manual_Usuario.docx in the application's base directory and opens
        /// it with the program associated with that file type. A missing file or a failed launch
        /// shows a message box instead of throwing.
        /// </summary>
        public static void OpenManual()
        {
            string manualPath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "ClubManager_Manual_Usuario.docx");

            if (!File.Exists(manualPath))
            {
                MessageBox.Show(
                    "No se encontró el manual de usuario.\n\nRuta esperada:\n" + manualPath,
                    "Manual no encontrado",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                // UseShellExecute is needed to open a document by file association rather than run
                // it as an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = manualPath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"No se pudo abrir el manual:\n{ex.Message}",
                    "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Names the capture after the type of MainViewModel.CurrentView when the window's
        /// DataContext is a MainViewModel with a current view, and otherwise after the window's own
        /// class.
        /// </summary>
        private static string GetViewName(Window window)
        {
            if (window.DataContext is ViewModels.MainViewModel vm &&
                vm.CurrentView != null)
                return vm.CurrentView.GetType().Name;
            return window.GetType().Name;
        }

        /// <summary>
        /// Renders the element into a PNG at physical resolution. Width and height are scaled by
        /// the monitor DPI, so an 800 × 600 window at 150 % becomes 1200 × 900 pixels, and the
        /// bitmap's DPI is set to match so the content fills it exactly. An element that has not
        /// been laid out yet (zero size) gets a warning and no file is written.
        /// </summary>
        public static void CaptureToFile(System.Windows.FrameworkElement element, string filePath)
        {
            var dpiScale = System.Windows.Media.VisualTreeHelper.GetDpi(element);
            // The int casts truncate, so 800.5 × 1.25 = 1000.6 becomes 1000.
            int width  = (int)(element.ActualWidth  * dpiScale.DpiScaleX);
            int height = (int)(element.ActualHeight * dpiScale.DpiScaleY);
            if (width <= 0 || height <= 0)
            {
                System.Windows.MessageBox.Show(
                    "La ventana aún no tiene contenido visible para capturar.",
                    "Screenshot", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }
            var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(
                width, height, dpiScale.PixelsPerInchX, dpiScale.PixelsPerInchY,
                System.Windows.Media.PixelFormats.Pbgra32);
            bitmap.Render(element);
            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
            // Creates the target folder first; the null-forgiving operator assumes filePath has a
            // directory part.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            using var stream = File.Create(filePath);
            encoder.Save(stream);
        }

        /// <summary>
        /// Builds Documents\ClubManager\Screenshots\&lt;view&gt;_&lt;yyyyMMdd_HHmmss&gt;.png from
        /// the local clock. Two captures of the same view within one second get the same name, and
        /// File.Create lets the later one overwrite the earlier. Rendering or writing errors are
        /// caught and shown instead of rethrown.
        /// </summary>
        public static void CaptureWindow(System.Windows.Window window, string viewName)
        {
            string desktop     = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string screenshotsDir = Path.Combine(desktop, "ClubManager", "Screenshots");
            string fileName    = $"{viewName}_{DateTime.Now:yyyyMMdd_HHmmss}.png";
            string fullPath    = Path.Combine(screenshotsDir, fileName);

            try
            {
                CaptureToFile(window, fullPath);
                MessageBox.Show($"✅ Captura guardada:\n{fullPath}", "Screenshot — " + viewName,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"❌ Error al capturar:\n{ex.Message}", "Screenshot",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
