/*
 * Hosts the chat window: a WebView2 page shows the transcript and a text box takes input. Each
 * entry goes through Send, which echoes it, then Check, which handles busy state, colour codes,
 * commands and pending key or character input. Anything left over goes to ChatGPT or Claudia3,
 * chosen by the GPTMode setting. Bubbles are appended to the page by Message through injected
 * script. Colours and the command icon are changed by editing rules of the page's first stylesheet
 * by index. Setup that needs the page waits for NavigationCompleted, and settings are written back
 * on Closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.ComponentModel;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using OpenAI_API;
using OpenAI_API.Chat;
using OpenAI_API.Images;
using OpenAI_API.Models;
using ControlLibrary;
using TextWrapper;
using Claudia;

namespace ChatDeAI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Default colours. Their string forms below are what ResetBackColor compares against and
        /// writes back.
        /// </summary>
        private static readonly Color defBACK = Color.FromRgb(131, 175, 240);
        private static readonly Color defINPB = Color.FromRgb(128, 255, 0);
        private static readonly Color defOUTB = Color.FromRgb(237, 241, 238);
        private static readonly Color defTIME = Colors.MidnightBlue;
        private static readonly Color defTEXT = Colors.Black;

        /// <summary>
        /// A reset compares each current colour field with these strings and rewrites only the
        /// parts that differ.
        /// </summary>
        public static readonly String BACKCOLOR = ColorData.ColorString(defBACK);
        public static readonly String INPBCOLOR = ColorData.ColorString(defINPB);
        public static readonly String OUTBCOLOR = ColorData.ColorString(defOUTB);
        private static readonly String TIMECOLOR = ColorData.ColorString(defTIME);
        private static readonly String TEXTCOLOR = ColorData.ColorString(defTEXT);

        /// <summary>
        /// Imported icons are resized to this many pixels on each side.
        /// </summary>
        private const int MaxIconSize = 58;
        /// <summary>
        /// Zoom limits and PageUp/PageDown step, in percent; Zoom turns 100 into a ZoomFactor of
        /// 1.0.
        /// </summary>
        private const int MaxScale = 240;
        private const int MinScale = 40;
        private const int ScaleStp = 10;

        private BindData _bindData;
        /// <summary>
        /// Set while PrintToPdfAsync is awaited, so a second PDF export is refused instead of
        /// started.
        /// </summary>
        private bool _isPrintToPdfInProgress = false;
        /// <summary>
        /// While set, the next input that isn't a command is stored as the API key for the current
        /// mode.
        /// </summary>
        private bool _setKey = false;
        /// <summary>
        /// While set, the next input becomes the system message for ChatGPT requests, or "reset"
        /// clears it.
        /// </summary>
        private bool _setCharacter = false;
        /// <summary>
        /// Checked and cleared only by ChatGPT, so in Claude mode it stays set until a ChatGPT
        /// request is made.
        /// </summary>
        private bool _imageMode = false;

        /// <summary>
        /// A new helper is built on each access. The handle is valid only once the native window
        /// exists.
        /// </summary>
        private IntPtr Handle => new WindowInteropHelper(this).Handle;
        private ContextMenu SystemMenu => Resources["systemMenu"] as ContextMenu;
        private ContextMenu PopupMenu => Resources["popupMenu"] as ContextMenu;

        /// <summary>
        /// Current CSS colour strings for the page background, the input and output bubbles, the
        /// timestamp and the bubble text. The background strings are saved on Closing. The text and
        /// timestamp strings are not saved, because the Change methods derive them again from the
        /// backgrounds at each load.
        /// </summary>
        private String BackColor = String.Empty;
        private String InpBColor = String.Empty;
        private String OutBColor = String.Empty;
        private String TimeColor = String.Empty;
        private String InpTColor = String.Empty;
        private String OutTColor = String.Empty;
        /// <summary>
        /// False while a model request is in flight. Check refuses every input, commands included,
        /// until ChatGPT or Claudia3 sets it back.
        /// </summary>
        private bool _isReceived = true;
        private ColorTheme _Theme = new ColorTheme();

        public MainWindow()
        {
            InitializeComponent();
            // The system menu opens at the window's top-left corner (placePopup). The page menu
            // opens at the mouse pointer (placeMenu).
            SystemMenu.CustomPopupPlacementCallback = placePopup;
            PopupMenu.CustomPopupPlacementCallback = placeMenu;

            //init
            Loaded += MainWindow_Loaded;
            Title = Properties.Resources.AppName;
            edit.Watermark = Properties.Resources.M_PROMPT;
            // The saved window position is applied once the native handle exists, before the
            // window first appears.
            SourceInitialized += (s, e) => Win32API.SetWindowPosition(Properties.Settings.Default.MainWindow, this, true, false);
            // Not awaited: the constructor continues while WebView2 starts, and InitializeAsync
            // catches and reports its own failures.
            InitializeAsync(Properties.Settings.Default.ExtractHtml());

            //bindData
            _bindData = new BindData { ZoomingRate = Properties.Settings.Default.Scale };
            _bindData.MinZooming = MinScale;
            _bindData.MaxZooming = MaxScale;
            _bindData.ZoomStep   = ScaleStp;

            // Windows versions before 10 get a smaller left margin on the zoom title.
            bool beforeWindows10 = 10 > Environment.OSVersion.Version.Major;
            // English labels get a wider menu and a larger left margin on the slider than other
            // cultures.
            if (Properties.Resources.Culture.Name.StartsWith("en"))
            {
                _bindData.MenuWidth  = 160;
                _bindData.ZoomWidth  = 120;
                _bindData.ZoomTitle  = beforeWindows10 ? new Thickness(0, 0, 0, 0) : new Thickness(30, 0, 0, 0);
                _bindData.ZoomSlider = new Thickness(30, 5, 5, 5);
            }
            else
            {
                _bindData.MenuWidth  = 140;
                _bindData.ZoomWidth  = 120;
                _bindData.ZoomTitle  = beforeWindows10 ? new Thickness(-2, 0, 0, 0) : new Thickness(2, 0, 0, 0);
                _bindData.ZoomSlider = new Thickness(5, 5, 5, 5);
            }
            // Subscribed only after ZoomingRate got its saved value, so that initial assignment
            // doesn't call Zoom. NavigationCompleted applies the zoom once the page is loaded.
            _bindData.PropertyChanged += bindDataPropertyChanged;
            DataContext = _bindData;

            //close
            Closing += (s, e) =>
            {
                // Settings are persisted only on this path, including the current folder, which
                // App restores on the next start if it still exists.
                Properties.Settings.Default.Scale = _bindData.ZoomingRate;
                Properties.Settings.Default.BackColor = BackColor;
                Properties.Settings.Default.InpBColor = InpBColor;
                Properties.Settings.Default.OutBColor = OutBColor;
                Properties.Settings.Default.CurrentFolder = Directory.GetCurrentDirectory();
                Properties.Settings.Default.MainWindow = Win32API.GetWindowPosition(this, "");
                Properties.Settings.Default.SaveSetting();
            };

            // Keeps the progress ring above the other content while a request runs.
            Panel.SetZIndex(ring, 20);
        }

        private async void InitializeAsync(String file)
        {
            try
            {
                // The WebView2 user-data folder is placed under WorkPath, next to the icon files
                // this window writes.
                String TempFolder = Path.Combine(App.WorkPath, "cache");
                var env = await CoreWebView2Environment.CreateAsync(null, TempFolder);
                await webView2.EnsureCoreWebView2Async(env);

                // Handlers are attached only after EnsureCoreWebView2Async, because CoreWebView2
                // doesn't exist until then.
                webView2.CoreWebView2.NavigationCompleted += webView2_CoreWebView2_NavigationCompleted;
                // Marking the request handled suppresses the browser's own context menu in favour
                // of the WPF popup.
                webView2.CoreWebView2.ContextMenuRequested += (s, a) =>
                {
                    ShowPopupMenu();
                    a.Handled = true;
                };
                webView2.Source = new Uri($"file:{file}");
            }
            catch (Exception ex)
            {
                // Any failure while creating the environment or loading the page ends the window
                // after the warning.
                MsgBox.Show(this, Properties.Resources.E_WebView2 + "\n\n" + ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                Close();
            }
        }
        /// <summary>
        /// Picks a greeting by time of day: 09:30 gives M_Morning, 14:00 gives M_Hello and 20:15
        /// gives M_Evening.
        /// </summary>
        private String GreetingMsg()
        {
            DateTime dt = DateTime.Now;
            DateTime am = new DateTime(dt.Year, dt.Month, dt.Day, 10, 0, 0);
            DateTime pm = new DateTime(dt.Year, dt.Month, dt.Day, 18, 0, 0);

            if (am < dt && dt < pm) return Properties.Resources.M_Hello;
            else if (pm < dt)       return Properties.Resources.M_Evening;
            else                    return Properties.Resources.M_Morning;
        }
        private void webView2_CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Colours are applied here because the stylesheet rules they edit exist only once the
            // page has loaded.
            ChangeBackColor(Properties.Settings.Default.BackColor);
            ChangeInpBColor(Properties.Settings.Default.InpBColor);
            ChangeOutBColor(Properties.Settings.Default.OutBColor);

            string icon = Properties.Settings.Default.CmdIcon;
            // A saved icon file that no longer exists is replaced by a new copy of the built-in
            // image. CommandIcon is called with del false, so it doesn't try to delete the missing
            // file.
            if (!File.Exists(icon))
            {
                icon = DefaultIcon();
            }
            CommandIcon(icon, false);

            // Without a key for the current mode, the next input is taken as the key.
            bool gpt = Properties.Settings.Default.GPTMode;
            if (String.IsNullOrEmpty(gpt ? Properties.Settings.Default.APIKey : Properties.Settings.Default.ClaudiaKey))
            {
                Reply(gpt ? Properties.Resources.W_APIKey : Properties.Resources.W_ClaudiaKey);
                _setKey = true;
            }
            else
            {
                Reply(GreetingMsg());
                // The startup prompt from the command line is sent only when a key is already
                // saved. Otherwise the key prompt takes the first input instead.
                if (!String.IsNullOrEmpty(App.Start))
                {
                    Send(App.Start);
                }
            }
            // The saved zoom is clamped and applied to the loaded page.
            Zoom(_bindData.ZoomingRate, MaxScale, MinScale);
            edit.Focus();
        }
        /// <summary>
        /// Each system-menu handler posts the matching WM_SYSCOMMAND to this window, so Windows
        /// itself restores, moves, sizes, minimizes or maximizes it.
        /// </summary>
        private void Restores_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(this.Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_RESTORE, IntPtr.Zero);
        }
        private void Move_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(this.Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_MOVE, IntPtr.Zero);
        }
        private void Size_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(this.Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_SIZE, IntPtr.Zero);
        }
        private void Minimum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(this.Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_MINIMIZE, IntPtr.Zero);
        }
        private void Maximum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(this.Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_MAXIMIZE, IntPtr.Zero);
        }
        private void Version_Click(object sender, RoutedEventArgs e)
        {
            App.AboutDlg(this.Handle);
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Places the popup at offset 0,0 from its placement target, the window, so the system menu
        /// opens at the window's top-left corner.
        /// </summary>
        public CustomPopupPlacement[] placePopup(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset)
        {
            CustomPopupPlacement p = new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { p };
        }
        private void File_Click(object sender, RoutedEventArgs e)
        {
            FileSave();
        }
        /// <summary>
        /// Copy and select-all run inside the page through document.execCommand, acting on the
        /// page's own selection.
        /// </summary>
        private async void Copy_Click(object sender, RoutedEventArgs e)
        {
            await webView2.ExecuteScriptAsync("document.execCommand('copy')");
        }
        private async void Allsel_Click(object sender, RoutedEventArgs e)
        {
            await webView2.ExecuteScriptAsync("document.execCommand('selectAll')");
        }
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            webView2.CoreWebView2.ShowPrintUI();
        }
        private void ScShot_Click(object sender, RoutedEventArgs e)
        {
            // The page gets focus first so the keystroke goes to it. In SendKeys notation "+^s" is
            // Shift+Ctrl+S.
            webView2.Focus();
            System.Windows.Forms.SendKeys.SendWait("+^s");
        }
        private async void SaveToPdf(String file)
        {
            // Only one export runs at a time; a second request shows M_PdfProg and returns.
            if (_isPrintToPdfInProgress)
            {
                MsgBox.Show(this, Properties.Resources.M_PdfProg, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The PDF is landscape and includes backgrounds, so bubble and page colours appear in
            // the file.
            CoreWebView2PrintSettings printSettings = webView2.CoreWebView2.Environment.CreatePrintSettings();
            printSettings.Orientation = CoreWebView2PrintOrientation.Landscape;
            printSettings.ShouldPrintBackgrounds = true;

            _isPrintToPdfInProgress = true;
            bool isSucceeded = await webView2.CoreWebView2.PrintToPdfAsync(file, printSettings);
            _isPrintToPdfInProgress = false;

            String result = isSucceeded ? Properties.Resources.M_PdfSaved : Properties.Resources.E_PdfSave;
            MsgBox.Show(this, result, Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Converts the current cursor position from screen pixels into webView2 coordinates so the
        /// page menu opens under the pointer.
        /// </summary>
        public CustomPopupPlacement[] placeMenu(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset)
        {
            Win32API.POINT start = new Win32API.POINT();
            Win32API.GetCursorPos(ref start);
            Point pos = webView2.PointFromScreen(new Point(start.x, start.y));
            CustomPopupPlacement p = new CustomPopupPlacement(pos, PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { p };
        }
        /// <summary>
        /// Menu items are addressed by position: item 0 is enabled only when maximized, and items
        /// 1, 2 and 4 only when not. Item 3 is left as it is. Reordering the menu in XAML changes
        /// which items this toggles.
        /// </summary>
        private void ShowContextMenu()
        {
            if (SystemMenu == null) return;
            SystemMenu.PlacementTarget = this;

            bool chkMaxim = (WindowState == WindowState.Maximized);
            MenuItem menu = SystemMenu.Items[0] as MenuItem;
            if (menu != null) menu.IsEnabled = chkMaxim;
            menu = SystemMenu.Items[1] as MenuItem;
            if (menu != null) menu.IsEnabled = !chkMaxim;
            menu = SystemMenu.Items[2] as MenuItem;
            if (menu != null) menu.IsEnabled = !chkMaxim;
            menu = SystemMenu.Items[4] as MenuItem;
            if (menu != null) menu.IsEnabled = !chkMaxim;

            SystemMenu.IsOpen = true;
        }
        private async void ShowPopupMenu()
        {
            if (PopupMenu == null) return;

            // ExecuteScriptAsync returns JSON, so an empty selection comes back as the two
            // characters "" including the quotes, not as an empty string.
            string sel = await webView2.ExecuteScriptAsync("document.getSelection().toString()");
            bool selected = !sel.Equals("\"\"");

            PopupMenu.PlacementTarget = this;
            // Item 1 is enabled only when text is selected, and item 2 only when nothing is.
            MenuItem menu = PopupMenu.Items[1] as MenuItem;
            if (menu != null) menu.IsEnabled = selected;
            menu = PopupMenu.Items[2] as MenuItem;
            if (menu != null) menu.IsEnabled = !selected;

            PopupMenu.IsOpen = true;
        }
        private void MainWindow_Loaded(Object sender, RoutedEventArgs e)
        {
            // Theme setup runs once the window is loaded, before the hook starts passing messages
            // to CheckTheme.
            _Theme.Setup(this, false);
            HwndSource HWndSource = HwndSource.FromHwnd(this.Handle);
            // Native messages are routed through WndProc from here on, for the custom system menu,
            // DPI changes and theme changes.
            HWndSource.AddHook(new HwndSourceHook(WndProc));
        }
        /// <summary>
        /// Win32API.SystemMenu runs the callback for the messages it recognises as a system-menu
        /// request, so the WPF menu replaces the native one. DPI-change messages are marked handled
        /// and go no further. When CheckTheme reports a change, the input box redraws in the new
        /// theme.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            //menu : Non Client
            Win32API.SystemMenu(() =>
            {
                ShowContextMenu();
                return;
            }, msg, wParam, ref handled);
            if (DpiHelper.DpiChanged == msg)
            {
                handled = true;
                return IntPtr.Zero;
            }
            if (_Theme.CheckTheme(this, msg, lParam, true))
            {
                edit.ChangeTheme();
                handled = true;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Points the background image of rule 4 in the page's first stylesheet at the given file.
        /// The script is awaited before anything is deleted. With del set, the file named by the
        /// previous CmdIcon setting is removed, and then the setting points at the new file.
        /// Callers pass paths with forward slashes, as DefaultIcon and ImageCopy return them.
        /// </summary>
        private async void CommandIcon(String file, bool del = true)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("var sheet = document.styleSheets.item(0);");
            sb.AppendLine("var rule = sheet.rules.item(4);");
            sb.AppendLine($"rule.style.backgroundImage = 'url(\"file://{file}\")';");
            await webView2.ExecuteScriptAsync(sb.ToString());

            if (del && File.Exists(Properties.Settings.Default.CmdIcon))
            {
                File.Delete(Properties.Settings.Default.CmdIcon);
            }
            Properties.Settings.Default.CmdIcon = file;
        }
        /// <summary>
        /// Writes the embedded console.png, re-encoded as PNG, into WorkPath. Returns its path with
        /// forward slashes, or an empty string if anything fails.
        /// </summary>
        private String DefaultIcon()
        {
            Uri uri = new Uri("pack://application:,,,/Resources/console.png");
            String result = String.Empty;

            // The name comes from the day, hour, minute and second: the 5th at 14:03:09 gives
            // 05140309.png. Two copies made within the same second share a name, and
            // FileMode.Create overwrites the earlier file.
            String dest = Path.Combine(App.WorkPath, $"{DateTime.Now:ddHHmmss}.png");
            try
            {
                using (FileStream stream = new FileStream(dest, FileMode.Create))
                {
                    var png = new System.Windows.Media.Imaging.PngBitmapEncoder();
                    png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(uri));
                    png.Save(stream);

                    result = dest.Replace('\\', '/');
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Copies any image that System.Drawing can read into WorkPath as a PNG of 58 by 58 pixels,
        /// using nearest-neighbour scaling. It returns the new path with forward slashes.
        /// </summary>
        private String ImageCopy(String src)
        {
            String result = String.Empty;

            String dest = Path.Combine(App.WorkPath, $"{DateTime.Now:ddHHmmss}.png");
            try
            {
                using (FileStream dst = new FileStream(dest, FileMode.Create, FileAccess.Write))
                {
                    using (var img = System.Drawing.Image.FromFile(src))
                    using (var res = new System.Drawing.Bitmap(img))
                    using (var bmp = ImageConv.ResizeBitmap(res, MaxIconSize, MaxIconSize, System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor))
                    {
                        bmp.Save(dst, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    result = dest.Replace('\\', '/');
                }
            }
            catch (Exception)
            {
                // The using blocks have already closed the stream when the catch runs, so the
                // partial file can be deleted. The default icon is returned in its place, so
                // callers get an empty string only when DefaultIcon also fails.
                if (File.Exists(dest)) File.Delete(dest);
                return DefaultIcon();
            }
            return result;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Alt+Space arrives as a system key, so the key is read from SystemKey rather than
            // Key.
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                ShowContextMenu();
                e.Handled = true;
                return;
            }
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    e.Handled = true;
                    break;

                case Key.F6:
                    FileSave();
                    e.Handled = true;
                    break;

                case Key.F7:
                    IconLoad();
                    e.Handled = true;
                    break;

                case Key.F8:
                    // F8 goes through Send like typed text, so "#?" appears in the transcript and
                    // Check opens the colour dialog.
                    Send("#?");
                    e.Handled = true;
                    break;

                case Key.PageUp:
                case Key.PageDown:
                    // Zoom clamps and returns the applied value. At 240, PageUp asks for 250 and
                    // gets 240. Storing it in ZoomingRate makes the bound slider follow, and that
                    // change calls Zoom once more with the same value.
                    _bindData.ZoomingRate = Zoom(_bindData.ZoomingRate + (e.Key == Key.PageUp ? ScaleStp:-ScaleStp), MaxScale, MinScale);
                    e.Handled = true;
                    break;
            }
        }
        /// <summary>
        /// Slider changes reach the page through this handler. Values set from the keyboard pass
        /// through it a second time, with no change.
        /// </summary>
        private void bindDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ZoomingRate")
            {
                Zoom(_bindData.ZoomingRate, MaxScale, MinScale);
            }
        }
        /// <summary>
        /// Clamps to the range, then turns percent into a factor: 130 gives 1.3, and 20 is raised
        /// to 40, which gives 0.4.
        /// </summary>
        private int Zoom(int zoom, int max = MaxScale, int min = MinScale)
        {
            if (max < zoom) zoom = max;
            if (min > zoom) zoom = min;
            webView2.ZoomFactor = zoom * 0.01d;
            return zoom;
        }
        /// <summary>
        /// Re-encodes any readable image as PNG so the data URI built in FileSave can always
        /// declare image/png. Returns an empty string when the file can't be read.
        /// </summary>
        private String ImgToBase64(String file)
        {
            String base64 = String.Empty;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (var img = System.Drawing.Image.FromFile(file))
                    {
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        ms.Position = 0;
                        base64 = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }
            return base64;
        }
        private async void FileSave()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            sfd.Filter = Properties.Resources.M_File;
            sfd.Title = Properties.Resources.M_Save;
            sfd.RestoreDirectory = true;
            if (false == sfd.ShowDialog(this)) return;

            // A .pdf extension, in any case, goes to the PDF export; every other choice writes
            // HTML.
            if (".pdf" == Path.GetExtension(sfd.FileName).ToLower())
            {
                SaveToPdf(sfd.FileName);
                return;
            }
            try
            {
                String html = await webView2.ExecuteScriptAsync("document.documentElement.outerHTML");
                html = System.Text.RegularExpressions.Regex.Unescape(html);
                // Both the head and the body must be found between their tags; otherwise the
                // exception message is shown and nothing is written.
                if (!Libs.GetText(out String head, html, "<head>", "</head>") ||
                    !Libs.GetText(out String body, html, "<body>", "</body>"))
                {
                    throw new KeyNotFoundException("HTML file convert error!");
                }
                // The icon is embedded in the file, so the saved page doesn't depend on the local
                // icon file.
                String ConsoleIcon64 = ImgToBase64(Properties.Settings.Default.CmdIcon);
                String CommandImage = $"data:image/png;base64,{ConsoleIcon64}";

                // Colour changes made through the stylesheet rules don't alter the style text that
                // outerHTML returns. That is why the current colours are written into the head by
                // text replacement here.
                int offset = head.IndexOf("url(");
                if (0 < offset)
                {
                    String BACKC = $"background-color: {BackColor}";
                    String TIMEC = $"color: {TimeColor}";
                    String INPTC = $"color: {InpTColor};\n";
                    String INPBC = $"background: {InpBColor}";
                    String INPBL = $"border-left: 18px solid {InpBColor}";
                    String OUTTC = $"color: {OutTColor};\n";
                    String OUTBC = $"background: {OutBColor}";
                    String OUTBL = $"border-right: 18px solid {OutBColor}";

                    int urlEnd = head.IndexOf(");", offset);
                    int front = "url(".Length;
                    head = head.Remove(offset + front, urlEnd - (offset + front)).Insert(offset + front, CommandImage);
                    // Only exact matches of the page's default declarations are replaced. The two
                    // bubble backgrounds also get the current text colour in front of them.
                    head = head.Replace("background-color: #83aff0", BACKC).Replace("color: #ffffff", TIMEC);
                    head = head.Replace("background: #80ff00", INPTC + INPBC).Replace("border-left: 18px solid #80ff00", INPBL);
                    head = head.Replace("background: #edf1ee", OUTTC + OUTBC).Replace("border-right: 18px solid #edf1ee", OUTBL);
                    File.WriteAllText(sfd.FileName, $"<html><head>{head}</head><body>{body}</body></html>", System.Text.Encoding.UTF8);
                    return;
                }
                // Without a url( in the head after its first character, the unescaped markup is
                // written as it is.
                File.WriteAllText(sfd.FileName, html, System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                MsgBox.Show(this, e.Message, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void IconLoad()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            ofd.Filter = $"{Properties.Resources.M_Image}|*.ico;*.png;*.jpg;*.jpeg;*.gif;*.bmp|ICON Files (*.ico)|*.ico|PNG Files (*.png)|*.png|BMP Files (*.bmp)|*.bmp|GIF Files (*.gif)|*.gif|JPEG Files (*.jpg;*.jpeg)|*.jpg;*.jpeg";
            ofd.Title = Properties.Resources.M_Icon;
            if (false == ofd.ShowDialog(this)) return;

            // The chosen image is used only through its resized copy in WorkPath. CommandIcon then
            // deletes the previous copy.
            String file = ImageCopy(ofd.FileName);
            if (String.IsNullOrEmpty(file)) return;

            CommandIcon(file, true);
        }
        private void Enter_Click(object sender, RoutedEventArgs e)
        {
            if (!edit.IsFocused) edit.Focus();
            String cmd = edit.Text.Trim();
            // Empty or whitespace-only input is ignored and left in the box.
            if (String.IsNullOrEmpty(cmd))
            {
                return;
            }
            Send(cmd);
        }
        /// <summary>
        /// Builds an output or error bubble stamped HH:MM. msg is inserted as markup, so model
        /// replies are passed in already HtmlEncoded. The wrap width is a tenth of the window
        /// width: a window 900 wide wraps at 90.
        /// </summary>
        private void Reply(String msg, bool err = false)
        {
            DateTime dt = DateTime.Now;
            String erro = err ? "error":"output";
            String text = $@"<div class=""result""><div class=""icon""></div><div id=""box1""><div class=""{erro}""><pre>";
            text += TextUtility.Wrap(msg, "", (int)(Width*0.10d)).Replace("\r\n", "<br>");
            text += $@"</pre></div></div><div id=""box2"">{dt.Hour:D2}:{dt.Minute:D2}</div></div>";
            Message(text);
        }
        private void Send(String command)
        {
            // A key typed at the key prompt is shown masked, so it never reaches the transcript.
            String html = HtmlEncode(_setKey ? new String('*', command.Length) : command);
            DateTime dt = DateTime.Now;

            //message viewer
            String text = $@"<div id=""box2"">{Properties.Resources.M_READ}<br>{dt.Hour:D2}:{dt.Minute:D2}</div>";
            text += $@"<div id=""box1""class=""input""><pre>";
            text += TextUtility.Wrap(html, "", (int)(Width*0.10d)).Replace("\r\n", "<br>");
            text += "</pre></div>";

            // The prompt bubble is shown before Check runs, so commands and colour codes also
            // appear in the transcript.
            Message(text);

            // True means the input was handled here or refused. False passes command on to the
            // model, possibly replaced by a greeting.
            if (Check(ref command)) return;

            // The model is chosen at send time from GPTMode, so -gptmode and -claude take effect
            // on the next input.
            if (Properties.Settings.Default.GPTMode) ChatGPT(command);
            else                                     Claudia3(command);
        }
        private bool Check(ref string command)
        {
            // The busy check comes first and returns before the input box is cleared, so the text
            // stays for a later retry.
            if (!_isReceived)
            {
                Reply(Properties.Resources.W_WaitGPT, true);
                return true;
            }
            // Inputs shorter than 8 characters that start with # are tried as colour codes, such
            // as #ff8800. The modifier held at send time picks the target: Ctrl the output bubble,
            // Shift the input bubble, none the page background. Text that doesn't convert falls
            // through, so "###" and "#?" reach the switch.
            if (command.StartsWith("#") && command.Length < 8)
            {
                bool result;
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    result = ChangeOutBColor(command);
                }
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    result = ChangeInpBColor(command);
                }
                else
                {
                    result = ChangeBackColor(command);
                }
                if (result)
                {
                    Reply(Properties.Resources.M_BackColor);
                    edit.Text = String.Empty;
                    return true;
                }
            }

            // Stays true for every named command; the default branch sets it false so the input
            // goes on to the model.
            bool cmd = true;
            switch (command)
            {
                case "###":
                    ResetBackColor();
                    Reply(Properties.Resources.M_BackReset);
                    break;

                case "#?":
                    // The dialog opens with the current three colours. isReset only chooses the
                    // confirmation message.
                    PopupColor dialog = new PopupColor(BackColor, InpBColor, OutBColor);
                    dialog.Owner = this;
                    if (true == dialog.ShowDialog())
                    {
                        Reply(dialog.isReset ? Properties.Resources.M_BackReset : Properties.Resources.M_BackColor);
                        break;
                    }
                    Reply(Properties.Resources.M_Cancel);
                    break;

                case "***":
                    CommandIcon(DefaultIcon());
                    Reply(Properties.Resources.M_IconReset);
                    break;

                case "-key":
                    Reply(Properties.Settings.Default.GPTMode ? Properties.Resources.W_APIKey : Properties.Resources.W_ClaudiaKey);
                    _setKey = true;
                    break;

                case "-char":
                    Reply(Properties.Resources.M_Character);
                    _setCharacter = true;
                    break;

                case "-gptmode":
                    Reply(Properties.Resources.M_GPTMode);
                    Properties.Settings.Default.GPTMode = true;
                    break;

                case "-claude":
                    Reply(Properties.Resources.M_ClaudeMode);
                    Properties.Settings.Default.GPTMode = false;
                    break;

                case "-image":
                    Reply(Properties.Resources.M_ImageMode);
                    _imageMode = true;
                    break;

                // Pending key input is handled before pending character input.
                default:
                    cmd = false;
                    if (_setKey)
                    {
                        // A key must start with "sk-" unless Shift is held while sending. A
                        // rejected key keeps _setKey set and leaves the text in the box, so the
                        // next input is tried as a key again.
                        if (!command.StartsWith("sk-") && Keyboard.Modifiers != ModifierKeys.Shift)
                        {
                            this.Reply(Properties.Resources.E_KeyCode, true);
                            return true;
                        }
                        if (Properties.Settings.Default.GPTMode)
                        {
                            Properties.Settings.Default.APIKey = command;
                        }
                        else
                        {
                            Properties.Settings.Default.ClaudiaKey = command;
                            // The Claude client reads its key from this variable, so it is updated
                            // at once, without a restart.
                            Environment.SetEnvironmentVariable("ANTHROPIC_API_KEY", Properties.Settings.Default.ClaudiaKey);
                        }
                        // After the key is stored, the greeting text replaces the command and cmd
                        // stays false, so the greeting is sent to the model as the first prompt.
                        command = GreetingMsg();
                        _setKey = false;
                    }
                    if (_setCharacter)
                    {
                        _setCharacter = false;
                        // "reset" clears the character and ends the exchange without sending
                        // anything. Any other text becomes the system message, and the greeting is
                        // sent in its place.
                        if ("reset" == command)
                        {
                            Properties.Settings.Default.Character = String.Empty;
                            Reply(Properties.Resources.M_CharReset, true);
                            cmd = true;
                            break;
                        }
                        Properties.Settings.Default.Character = command;
                        command = GreetingMsg();
                    }
                    break;
            }
            // The box is cleared both for handled commands and for input passed on to the model.
            edit.Text = String.Empty;
            return cmd;
        }
        private async void ChatGPT(string command)
        {
            // The busy flag and the ring are set first. Every exception is caught below, so the
            // lines after the catch always run and restore them.
            _isReceived = false;
            ring.Visibility = Visibility.Visible;
            try
            {
                OpenAIAPI api = new OpenAIAPI(Properties.Settings.Default.APIKey);
                // One-shot image mode: it is cleared before the request, so a failed request
                // doesn't repeat it.
                if (_imageMode)
                {
                    _imageMode = false;
                    ImageResult img = await api.ImageGenerations.CreateImageAsync(command);
                    if (null == img)
                    {
                        this.Reply(Properties.Resources.E_Failure);
                    }
                    else
                    {
                        // The first generated image's URL is opened with the shell, which hands it
                        // to the default browser.
                        Process.Start(new ProcessStartInfo { FileName = img.Data[0].Url, UseShellExecute = true });
                        this.Reply(Properties.Resources.M_Complete);
                    }
                }
                else
                {
                    // Each request builds a new conversation, so only the optional character
                    // message and this input are sent, with no earlier turns.
                    Conversation chat = api.Chat.CreateConversation();
                    chat.Model = Model.ChatGPTTurbo;
                    if (!String.IsNullOrEmpty(Properties.Settings.Default.Character))
                    {
                        chat.AppendSystemMessage(Properties.Settings.Default.Character);
                    }
                    chat.AppendUserInput(command);

                    StringBuilder msg = new StringBuilder();
                    // Streamed chunks are collected and shown as one encoded bubble once the
                    // stream ends.
                    await foreach (var response in chat.StreamResponseEnumerableFromChatbotAsync())
                    {
                        msg.Append(response);
                    }
                    Reply(HtmlEncode(msg.ToString()));
                }
            }
            catch (Exception ex)
            {
                Reply(ex.Message, true);
            }
            _isReceived = true;
            ring.Visibility = Visibility.Hidden;
            edit.Text = String.Empty;
            edit.Focus();
        }
        private async void Claudia3(string command)
        {
            // Same busy handling as ChatGPT: the state set here is restored after the catch on
            // every path.
            _isReceived = false;
            ring.Visibility = Visibility.Visible;
            try
            {
                // Created without a key, so the ANTHROPIC_API_KEY environment variable set by App
                // or Check supplies it. The request carries only this one user message, with at
                // most 1024 output tokens.
                var anthropic = new Anthropic();
                var response = await anthropic.Messages.CreateAsync(new MessageRequest
                {
                    Model      = "claude-3-opus-20240229",
                    MaxTokens  = 1024,
                    Messages   = new Message[]
                    {
                        new Message()
                        {
                            Role    = "user",
                            Content = new Contents()
                            {
                                new Content()
                                {
                                    Type = "text",
                                    Text = command
                                }
                            }
                        },
                    }
                });
                Reply(HtmlEncode(response.ToString()));
            }
            catch (Exception ex)
            {
                Reply(ex.Message, true);
            }
            _isReceived = true;
            ring.Visibility = Visibility.Hidden;
            edit.Text = String.Empty;
            edit.Focus();
        }
        /// <summary>
        /// JsonSerializer.Serialize turns the markup into a valid JavaScript string literal,
        /// escaping quotes and line breaks. The script appends it at the end of the body and
        /// scrolls the end of the body into view.
        /// </summary>
        private async void Message(string html)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"var dat = {System.Text.Json.JsonSerializer.Serialize(html)};");
            sb.AppendLine("var elm = document.body;");
            sb.AppendLine("elm.insertAdjacentHTML('beforeend', dat);");
            sb.AppendLine("document.body.scrollIntoView(false);");
            await webView2.ExecuteScriptAsync(sb.ToString());
        }
        /// <summary>
        /// The WPF enter button and back1 follow the page background colour.
        /// </summary>
        private void ControlBkColor(Color back)
        {
            enter.Background = back1.Background = new SolidColorBrush(back);
        }
        /// <summary>
        /// Each part is rewritten only if it differs from its default. The same rule indices are
        /// used as in the Change methods: 0 and 2 for background and timestamp, 5 and 6 for the
        /// output bubble, 12 and 13 for the input bubble. Text colours go back to TEXTCOLOR and the
        /// timestamp to TIMECOLOR.
        /// </summary>
        public async void ResetBackColor()
        {
            if (BackColor != BACKCOLOR)
            {
                BackColor = BACKCOLOR;
                TimeColor = TIMECOLOR;

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("var sheet = document.styleSheets.item(0);");
                sb.AppendLine("var rule = sheet.rules.item(0);");
                sb.AppendLine($"rule.style.backgroundColor = '{BackColor}';");
                sb.AppendLine("rule = sheet.rules.item(2);");
                sb.AppendLine($"rule.style.color = '{TimeColor}';");
                await webView2.ExecuteScriptAsync(sb.ToString());
                ControlBkColor(defBACK);
            }
            if (OutBColor != OUTBCOLOR)
            {
                OutBColor = OUTBCOLOR;
                OutTColor = TEXTCOLOR;

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("var sheet = document.styleSheets.item(0);");
                sb.AppendLine("var rule = sheet.rules.item(5);");
                sb.AppendLine($"rule.style.background = '{OutBColor}';");
                sb.AppendLine($"rule.style.color = '{OutTColor}';");
                sb.AppendLine("rule = sheet.rules.item(6);");
                sb.AppendLine($"rule.style.borderRightColor = '{OutBColor}';");
                await webView2.ExecuteScriptAsync(sb.ToString());
            }
            if (InpBColor != INPBCOLOR)
            {
                InpBColor = INPBCOLOR;
                InpTColor = TEXTCOLOR;

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("var sheet = document.styleSheets.item(0);");
                sb.AppendLine("var rule = sheet.rules.item(12);");
                sb.AppendLine($"rule.style.background = '{InpBColor}';");
                sb.AppendLine($"rule.style.color = '{InpTColor}';");
                sb.AppendLine("rule = sheet.rules.item(13);");
                sb.AppendLine($"rule.style.borderLeftColor = '{InpBColor}';");
                await webView2.ExecuteScriptAsync(sb.ToString());
            }
        }
        /// <summary>
        /// Returns false when ColorCheck can't convert the text, which lets Check treat it as an
        /// ordinary command or prompt.
        /// </summary>
        public bool ChangeBackColor(String command)
        {
            if (!ColorCheck.Convert(command, out Color c)) return false;

            ChangeBackColor(c);
            return true;
        }
        public async void ChangeBackColor(Color code)
        {
            String color = ColorData.ColorString(code);
            // A case-insensitive match means reapplying the current colour changes nothing, not
            // even the controls.
            if (BackColor.Equals(color, StringComparison.OrdinalIgnoreCase)) return;

            BackColor = color;
            // The timestamp takes defTIME when black text suits this background, and light gray
            // otherwise.
            Color ctxt = ColorCheck.chooseTextColor(code);
            ctxt = Colors.Black == ctxt ? defTIME : Colors.LightGray; //timestamp color
            TimeColor = ColorData.ColorString(ctxt);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("var sheet = document.styleSheets.item(0);");
            sb.AppendLine("var rule = sheet.rules.item(0);");
            sb.AppendLine($"rule.style.backgroundColor = '{BackColor}';");
            sb.AppendLine("rule = sheet.rules.item(2);");
            sb.AppendLine($"rule.style.color = '{TimeColor}';");
            await webView2.ExecuteScriptAsync(sb.ToString());
            ControlBkColor(code);
        }
        public bool ChangeInpBColor(String command)
        {
            if (!ColorCheck.Convert(command, out Color c)) return false;

            ChangeInpBColor(c);
            return true;
        }
        /// <summary>
        /// The input bubble's text colour comes from ColorCheck for this background. The background
        /// and the left border are updated together in rules 12 and 13.
        /// </summary>
        public async void ChangeInpBColor(Color code)
        {
            String color = ColorData.ColorString(code);
            if (InpBColor.Equals(color, StringComparison.OrdinalIgnoreCase)) return;

            InpBColor = color;
            Color ctxt = ColorCheck.chooseTextColor(code);
            InpTColor = ColorData.ColorString(ctxt);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("var sheet = document.styleSheets.item(0);");
            sb.AppendLine("var rule = sheet.rules.item(12);");
            sb.AppendLine($"rule.style.background = '{InpBColor}';");
            sb.AppendLine($"rule.style.color = '{InpTColor}';");
            sb.AppendLine("rule = sheet.rules.item(13);");
            sb.AppendLine($"rule.style.borderLeftColor = '{InpBColor}';");
            await webView2.ExecuteScriptAsync(sb.ToString());
        }
        public bool ChangeOutBColor(String command)
        {
            if (!ColorCheck.Convert(command, out Color c)) return false;

            ChangeOutBColor(c);
            return true;
        }
        /// <summary>
        /// The output bubble's text colour comes from ColorCheck for this background. The
        /// background and the right border are updated together in rules 5 and 6.
        /// </summary>
        public async void ChangeOutBColor(Color code)
        {
            String color = ColorData.ColorString(code);
            if (OutBColor.Equals(color, StringComparison.OrdinalIgnoreCase)) return;

            OutBColor = color;
            Color ctxt = ColorCheck.chooseTextColor(code);
            OutTColor = ColorData.ColorString(ctxt);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("var sheet = document.styleSheets.item(0);");
            sb.AppendLine("var rule = sheet.rules.item(5);");
            sb.AppendLine($"rule.style.background = '{OutBColor}';");
            sb.AppendLine($"rule.style.color = '{OutTColor}';");
            sb.AppendLine("rule = sheet.rules.item(6);");
            sb.AppendLine($"rule.style.borderRightColor = '{OutBColor}';");
            await webView2.ExecuteScriptAsync(sb.ToString());
        }
        /// <summary>
        /// Escapes only &lt;, &gt; and &amp;; quotes and everything else pass through unchanged.
        /// For example a&lt;b&amp;c gives a&amp;lt;b&amp;amp;c. A null input returns the E_Response
        /// message instead.
        /// </summary>
        private String HtmlEncode(String lpText)
        {
            if (lpText == null) return Properties.Resources.E_Response;

            int nLength = lpText.Length;
            String encoded = String.Empty;
            for (int i = 0; i < nLength; ++i)
            {
                char ch = lpText[i];
                switch (ch)
                {
                    case '<':
                        encoded += "&lt;";
                        break;
                    case '>':
                        encoded += "&gt;";
                        break;
                    case '&':
                        encoded += "&amp;";
                        break;
                    default:
                        encoded += lpText[i].ToString();
                        break;
                }
            }
            return encoded;
        }
    }
}
