namespace ControlLibrary;

using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;

/// <summary>
/// バージョン情報ダイアログに表示する内容
/// </summary>
public class VersionInfo
{
    public string Title { get; set; } = string.Empty;
    public double Version { get; set; }
    public string VectorUrl { get; set; } = string.Empty;
    public string Copyright { get; set; } = string.Empty;
    public ImageSource? IconImage { get; set; }
}

/// <summary>
/// バージョン情報ダイアログ
/// </summary>
public class AboutDialog : Window
{
    public AboutDialog(VersionInfo info)
    {
        Title = info.Title;
        Icon = info.IconImage;
        SizeToContent = SizeToContent.WidthAndHeight;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var link = new Hyperlink(new Run(info.VectorUrl)) { NavigateUri = new Uri(info.VectorUrl) };
        link.RequestNavigate += (s, e) =>
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        };

        var text = new StackPanel { Margin = new Thickness(12, 0, 0, 0) };
        text.Children.Add(new TextBlock { Text = info.Title, FontWeight = FontWeights.Bold });
        text.Children.Add(new TextBlock { Text = info.Copyright, Margin = new Thickness(0, 4, 0, 4) });
        text.Children.Add(new TextBlock(link));
        // OK は Enter でも Esc でも閉じる
        text.Children.Add(new Button
        {
            Content = "OK", Width = 80, IsDefault = true, IsCancel = true,
            HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0),
        });

        var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(16) };
        panel.Children.Add(new Image { Source = info.IconImage, Width = 48, Height = 48, VerticalAlignment = VerticalAlignment.Top });
        panel.Children.Add(text);
        Content = panel;
    }

    /// <summary>
    /// ウィンドウ ハンドルを親にしてモーダルで表示する
    /// </summary>
    public bool? Show3(nint owner)
    {
        new WindowInteropHelper(this).Owner = owner;
        return ShowDialog();
    }
}
