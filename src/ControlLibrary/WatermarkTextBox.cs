namespace ControlLibrary;

using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// 空のときに薄い文字(ウォーターマーク)を表示するテキスト ボックス
/// </summary>
public class WatermarkTextBox : TextBox
{
    private static readonly Brush DarkBack = new SolidColorBrush(Color.FromRgb(0x20, 0x20, 0x20));
    private string _watermark = string.Empty;
    private Brush _back = Brushes.White;

    /// <summary>空のときに表示する文字</summary>
    public string Watermark
    {
        get => _watermark;
        set
        {
            _watermark = value;
            InvalidateVisual();
        }
    }

    public WatermarkTextBox()
    {
        // 背景は OnRender で描くので、テンプレートの背景は透明にする
        Background = Brushes.Transparent;
        ChangeTheme();
    }

    /// <summary>
    /// Windows のアプリ モード(ライト/ダーク)に合わせた色にする
    /// </summary>
    public void ChangeTheme()
    {
        bool dark = ColorTheme.AppsUseDarkTheme();
        _back = dark ? DarkBack : Brushes.White;
        Foreground = CaretBrush = dark ? Brushes.White : Brushes.Black;
        InvalidateVisual();
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        InvalidateVisual();
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
        drawingContext.DrawRectangle(_back, null, new Rect(RenderSize));
        if (!string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(_watermark)) return;

        var text = new FormattedText(_watermark, CultureInfo.CurrentUICulture, FlowDirection,
            new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Gray,
            VisualTreeHelper.GetDpi(this).PixelsPerDip);
        double left = BorderThickness.Left + Padding.Left + 2;
        double top = (RenderSize.Height - text.Height) / 2;
        drawingContext.DrawText(text, new Point(left, top));
    }
}
