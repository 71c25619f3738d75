/*
 * Lets the user pick three colours from a list of named WPF colours or from a colour picker, and
 * pushes each choice to the application's MainWindow as soon as it is made. The constructor turns
 * the three incoming strings into starting colours. Loaded fills the shared colorList, and each
 * combo box's Loaded selects its colour through ColorUpdate. Selection changes and picker OK
 * events then call MainWindow's Change methods. OK sends the final selection, or leaves the reset
 * in place; Cancel reapplies the starting colours. The window position is saved to
 * Settings.ColorDlg on closing and restored in SourceInitialized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Win32API = ControlLibrary.Win32API;
using ColorPickDlg = ControlLibrary.ColorPickDlg;
using ColorData = ControlLibrary.ColorData;
using ColorTheme = ControlLibrary.ColorTheme;
using EventColorPickerArgs = ControlLibrary.EventColorPickerArgs;
using DpiHelper = ControlLibrary.DpiHelper;
using WINDOWPLACEMENT = ControlLibrary.WINDOWPLACEMENT;
using System.Collections.Generic;
using System;
namespace ChatDeAI
{
    /// <summary>
    /// PopupColor.xaml
    /// </summary>
    public partial class PopupColor : Window
    {
        #region 定義

        /// <summary>
        /// Declared but not referenced; returns a bool for a colour code string.
        /// </summary>
        public delegate bool ChangeFunction(string code);

        #endregion

        /// <summary>
        /// Holds at most one open picker; colorPick_Closed sets it back to null so the next label
        /// click creates a new one.
        /// </summary>
        private ColorPickDlg? _colorPick;

        // プロパティ
        private nint Handle => new WindowInteropHelper(this).Handle;
        /// <summary>
        /// IsChecked is a nullable bool, so an indeterminate state counts as not reset.
        /// </summary>
        public bool isReset => true == reset.IsChecked;

        /// <summary>
        /// Set up in PopupColor_Loaded and asked about every window message in WndProc.
        /// </summary>
        private ColorTheme _Theme = new ColorTheme();

        // ローカル変数
        private List<ColorData> colorList = new List<ColorData>();
        /// <summary>
        /// Starting colours from the constructor arguments: Color_Loaded selects them in the combo
        /// boxes and Cancel_Click sends them back to MainWindow.
        /// </summary>
        private Color BackColor;
        private Color InpBColor;
        private Color OutBColor;

        /// <summary>
        /// Color_SelectionChanged forwards nothing while this is false; it becomes true only at the
        /// end of the SourceInitialized handler.
        /// </summary>
        private bool _initial = false;

        // コンストラクタ
        public PopupColor(string back, string inpB, string outB)
        {
            InitializeComponent();

            Loaded += PopupColor_Loaded;
            // Left-button presses that reach the window start a drag, so the borderless dialog can
            // be moved from any free area.
            MouseLeftButtonDown += (sender, ex) => DragMove();

            // Get saved position and dpi at closing for Restore
            SourceInitialized += (s, e) =>
            {
                // Saved coordinates are device pixels and Left/Top are DIPs; with a factor of 1.5,
                // a stored left of 300 becomes Left 200.
                float dpi = DpiHelper.GetDisplayScaleFactor(Handle);

                // Calculate window rect
                WINDOWPLACEMENT data = WINDOWPLACEMENT.CreateFromCsv(Properties.Settings.Default.ColorDlg);
                // The saved rectangle is used only when its left is less than its right; otherwise
                // the dialog is centred on its Owner.
                if (data.rcNormalPosition_left < data.rcNormalPosition_right)
                {
                    // Do screen frame check
                    int frmLeft = data.rcNormalPosition_left;
                    int frmTop = data.rcNormalPosition_top;
                    // Right and bottom come from the current size in device pixels, so CheckScreen
                    // sees the whole frame; for example, 400 DIPs wide at 1.5 gives 600 pixels.
                    int frmRight = (int)(frmLeft + ActualWidth * dpi);
                    int frmBottom = (int)(frmTop + ActualHeight * dpi);
                    // CheckScreen adjusts the values by ref; only the adjusted left and top are
                    // read back and scaled to DIPs.
                    Win32API.CheckScreen(ref frmLeft, ref frmTop, ref frmRight, ref frmBottom);
                    Left = frmLeft / dpi;
                    Top = frmTop / dpi;
                }
                else
                {
                    // Needs Owner to be set before showing. All of these are in DIPs already, so
                    // no dpi scaling is applied.
                    Left = Owner.Left + (Owner.Width - ActualWidth) / 2;
                    Top = Owner.Top + (Owner.Height - ActualHeight) / 2;
                }

                // 初期化完了
                _initial = true;
            };

            // The string stored here is what the SourceInitialized handler parses the next time
            // the dialog opens.
            Closing += (s, e) =>
            {
                // Window Rectangle Info Save
                Properties.Settings.Default.ColorDlg = Win32API.GetWindowPosition(this, "");
            };

            // Convert rgbxxx to code
            BackColor = ColorData.ConvertColor(back, Color.FromRgb(0x83, 0xAF, 0xF0));
            InpBColor = ColorData.ConvertColor(inpB, Color.FromRgb(0x80, 0xFF, 0x00));
            OutBColor = ColorData.ConvertColor(outB, Color.FromRgb(0xED, 0xF1, 0xEE));
        }

        // OnLoaded
        private void PopupColor_Loaded(object sender, RoutedEventArgs e)
        {
            _Theme.Setup(null, false);
            // The hook is added here because the window handle exists only after source
            // initialization.
            HwndSource.FromHwnd(Handle).AddHook(WndProc);

            // Colorリストを作る
            System.Reflection.PropertyInfo[] properties = typeof(Colors).GetProperties();
            // Reflection over the static Colors properties gives every named WPF colour;
            // Transparent is skipped, and a null value falls back to Black.
            foreach (var property in properties)
            {
                if ("Transparent" == property.Name) continue;
                var code = property.GetValue(null, null);
                colorList.Add(new ColorData(code == null ? Colors.Black : (Color)code, ""));
            }
        }

        // ウィンドウメッセージのフック
        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            // Messages that CheckTheme reports on are marked handled, and zero is returned for
            // every message.
            if (_Theme.CheckTheme(this, msg, lParam, true))
                handled = true;
            return nint.Zero;
        }

        // コンボボックスの初期色を設定
        private void Color_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is not ComboBox cmb) return;
            // The case strings must match the combo boxes' x:Name values; an unmatched box gets no
            // initial selection.
            switch (cmb.Name)
            {
                case "backColor":
                    ColorUpdate(cmb, BackColor);
                    break;
                case "inpBColor":
                    ColorUpdate(cmb, InpBColor);
                    break;
                case "outBColor":
                    ColorUpdate(cmb, OutBColor);
                    break;
                default:
                    break;
            }
        }

        // コンボボックスの選択リストを変更
        private void ColorUpdate(ComboBox cmb, Color code)
        {
            // colorList is shared by all three boxes, so a colour added for one box appears in
            // every box's list.
            cmb.ItemsSource = colorList;
            cmb.SelectedItem = colorList.Find(s => s.Code == code);
            if (cmb.SelectedItem != null)
                return;
            // A colour not in the list is appended; List<T> raises no change notifications, so
            // ItemsSource is cleared and set again to make the combo box see the new entry.
            colorList.Add(new ColorData(code, ""));
            cmb.ItemsSource = null;
            cmb.ItemsSource = colorList;
            // FindLast picks the entry just appended; the next ColorUpdate with the same colour
            // finds it with Find, so no duplicate is added.
            cmb.SelectedItem = colorList.FindLast(s => s.Code == code);
        }

        // コンボボックスのカラーが変更された時の処理
        private void Color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_initial) return;
            if (sender is not ComboBox cmb) return;
            if (cmb.SelectedItem is not ColorData data) return;

            // MainWindowに色変更を設定
            MainWindow? main = Application.Current.MainWindow as MainWindow;
            // When the main window is not a MainWindow, main is null and the calls below are
            // skipped.
            switch (cmb.Name)
            {
                case "backColor":
                    main?.ChangeBackColor(data.Code);
                    break;
                case "inpBColor":
                    main?.ChangeInpBColor(data.Code);
                    break;
                case "outBColor":
                    main?.ChangeOutBColor(data.Code);
                    break;
                default:
                    break;
            }
        }

        // ラベルのマウスクリック
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ColorPickerが有効の場合のみ処理
            if (!backColor.IsEnabled) return;

            // The label's Target names the combo box whose colour the picker edits.
            if (sender is not Label label) return;
            if (label.Target is not ComboBox cmb) return;
            if (cmb.SelectedItem is not ColorData data) return;

            // Color Pickerダイアログの表示
            if (_colorPick != null && _colorPick.IsVisible)
            {
                // An open picker is reused and retargeted to this combo box and its current
                // colour.
                _colorPick.setData(cmb, (string)label.Content, data.Code);
                return;
            }

            // 新規作成
            _colorPick = new ColorPickDlg(this);
            _colorPick.setData(cmb, (string)label.Content, data.Code);
            _colorPick.Closed += colorPick_Closed;
            _colorPick.EventColorOK += colorPick_EventColorOK;
            // Show rather than ShowDialog keeps this dialog usable while the picker is open.
            _colorPick.Show();
            return;
        }

        // Color Pickの色が変更された時の処理
        private void colorPick_EventColorOK(object sender, EventColorPickerArgs e)
        {
            // e.element is the combo box that was passed to setData.
            if (e.element is not ComboBox cmb) return;

            // コンボボックスを更新
            ColorUpdate(cmb, e.color);

            // MainWindowに色変更を設定
            MainWindow? main = Application.Current.MainWindow as MainWindow;
            switch (cmb.Name)
            {
                case "backColor":
                    main?.ChangeBackColor(e.color);
                    break;
                case "inpBColor":
                    main?.ChangeInpBColor(e.color);
                    break;
                case "outBColor":
                    main?.ChangeOutBColor(e.color);
                    break;
                default:
                    break;
            }
        }

        // Color Pickが閉じたとき
        private void colorPick_Closed(object? sender, EventArgs e)
        {
            _colorPick = null;
        }

        // リセットのチェック状態を変更
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // リセットの状態取得
            bool _reset = (true == reset.IsChecked);

            // The three boxes are enabled and disabled together, which is why the label click
            // tests only backColor.IsEnabled.
            inpBColor.IsEnabled = outBColor.IsEnabled = backColor.IsEnabled = !_reset;

            // Checking sends ResetBackColor; unchecking sends the current selections back to
            // MainWindow.
            Update(_reset);

            // ColorPickが開いていたら閉じる
            if (_reset && _colorPick != null && _colorPick.IsVisible)
            {
                _colorPick.Close();
                return;
            }
        }

        /// <summary>
        /// With reset checked, nothing is sent here because CheckBox_Checked has already called
        /// ResetBackColor.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // リセットの状態取得
            if (false == reset.IsChecked) Update(false);
            DialogResult = true;
        }

        // Update
        private void Update(bool reset)
        {
            MainWindow? main = Application.Current.MainWindow as MainWindow;
            if (reset)
            {
                main?.ResetBackColor();
                return;
            }

            // These send Name, not Code; a colour added by ColorUpdate is named by its code
            // ("#rrggbb"), so every Name converts back to its colour.
            ColorData? data1 = backColor.SelectedItem as ColorData;
            ColorData? data2 = inpBColor.SelectedItem as ColorData;
            ColorData? data3 = outBColor.SelectedItem as ColorData;

            // MainWindowに色変更を設定
            if (data1 != null) main?.ChangeBackColor(data1.Name);
            if (data2 != null) main?.ChangeInpBColor(data2.Name);
            if (data3 != null) main?.ChangeOutBColor(data3.Name);
        }
        // Cancel
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Reapplies the constructor colours, undoing every live change, including a reset.
            MainWindow? main = Application.Current.MainWindow as MainWindow;
            main?.ChangeBackColor(BackColor);
            main?.ChangeInpBColor(InpBColor);
            main?.ChangeOutBColor(OutBColor);
            DialogResult = false;
        }
    }
}
