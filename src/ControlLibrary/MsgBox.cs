namespace ControlLibrary;

using System.Windows;

/// <summary>
/// オーナー付きのメッセージ ボックス
/// </summary>
public static class MsgBox
{
    public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
        return MessageBox.Show(owner, text, caption, button, icon);
    }
}
