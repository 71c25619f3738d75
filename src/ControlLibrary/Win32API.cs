namespace ControlLibrary;

using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

/// <summary>
/// Win32 の定数と API
/// </summary>
public static class Win32API
{
    public const int WM_SYSCOMMAND = 0x0112;
    public const int SC_SIZE = 0xF000;
    public const int SC_MOVE = 0xF010;
    public const int SC_MINIMIZE = 0xF020;
    public const int SC_MAXIMIZE = 0xF030;
    public const int SC_RESTORE = 0xF120;
    private const int WM_NCRBUTTONUP = 0x00A5;
    private const int HTCAPTION = 2;
    private const int SW_SHOWNORMAL = 1;
    private const int SW_SHOWMINIMIZED = 2;

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }

    [DllImport("user32.dll")]
    public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool GetCursorPos(ref POINT point);

    [DllImport("user32.dll")]
    private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);

    [DllImport("user32.dll")]
    private static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);

    /// <summary>
    /// タイトル バーの右クリックで、標準のシステム メニューの代わりに show を呼ぶ
    /// </summary>
    public static void SystemMenu(Action show, int msg, IntPtr wParam, ref bool handled)
    {
        if (msg != WM_NCRBUTTONUP || wParam.ToInt64() != HTCAPTION) return;
        show();
        handled = true;
    }

    /// <summary>
    /// ウィンドウの配置を CSV にする
    /// </summary>
    /// <returns>取得できなければ def</returns>
    public static string GetWindowPosition(Window window, string def)
    {
        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        var placement = new WINDOWPLACEMENT { length = Marshal.SizeOf<WINDOWPLACEMENT>() };
        if (hwnd == IntPtr.Zero || !GetWindowPlacement(hwnd, ref placement)) return def;
        return placement.ToCsv();
    }

    /// <summary>
    /// CSV の配置をウィンドウに戻す(画面の作業領域に収める)。空や不正な CSV なら何もしない
    /// </summary>
    /// <param name="csv">GetWindowPosition で保存した配置</param>
    /// <param name="window">対象のウィンドウ</param>
    /// <param name="sizing">大きさも戻すなら true(false なら今の大きさのまま移動)</param>
    /// <param name="minimized">最小化の状態も戻すなら true(false なら通常表示)</param>
    public static void SetWindowPosition(string csv, Window window, bool sizing, bool minimized)
    {
        var placement = WINDOWPLACEMENT.CreateFromCsv(csv);
        if (placement.rcNormalPosition_left >= placement.rcNormalPosition_right ||
            placement.rcNormalPosition_top >= placement.rcNormalPosition_bottom) return;

        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        var current = new WINDOWPLACEMENT { length = Marshal.SizeOf<WINDOWPLACEMENT>() };
        if (hwnd == IntPtr.Zero || !GetWindowPlacement(hwnd, ref current)) return;

        if (!sizing)
        {
            placement.rcNormalPosition_right = placement.rcNormalPosition_left + current.rcNormalPosition_right - current.rcNormalPosition_left;
            placement.rcNormalPosition_bottom = placement.rcNormalPosition_top + current.rcNormalPosition_bottom - current.rcNormalPosition_top;
        }
        CheckScreen(ref placement.rcNormalPosition_left, ref placement.rcNormalPosition_top,
                    ref placement.rcNormalPosition_right, ref placement.rcNormalPosition_bottom);
        if (!minimized && placement.showCmd == SW_SHOWMINIMIZED) placement.showCmd = SW_SHOWNORMAL;

        placement.length = current.length;
        placement.flags = 0;
        SetWindowPlacement(hwnd, ref placement);
    }

    /// <summary>
    /// 矩形を大きさはそのままで、いちばん近い画面の作業領域に収める
    /// </summary>
    public static void CheckScreen(ref int left, ref int top, ref int right, ref int bottom)
    {
        int width = right - left;
        int height = bottom - top;
        var area = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(left, top, width, height)).WorkingArea;

        if (left + width > area.Right) left = area.Right - width;
        if (top + height > area.Bottom) top = area.Bottom - height;
        if (left < area.Left) left = area.Left;
        if (top < area.Top) top = area.Top;
        right = left + width;
        bottom = top + height;
    }
}

/// <summary>
/// Win32 の WINDOWPLACEMENT(POINT と RECT は平らに展開)
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct WINDOWPLACEMENT
{
    public int length;
    public int flags;
    public int showCmd;
    public int ptMinPosition_x;
    public int ptMinPosition_y;
    public int ptMaxPosition_x;
    public int ptMaxPosition_y;
    public int rcNormalPosition_left;
    public int rcNormalPosition_top;
    public int rcNormalPosition_right;
    public int rcNormalPosition_bottom;

    /// <summary>
    /// CSV から作る(読めなければすべて0)
    /// </summary>
    public static WINDOWPLACEMENT CreateFromCsv(string csv)
    {
        var values = new int[11];
        var items = csv.Split(',');
        if (items.Length != values.Length) return default;
        for (int i = 0; i < items.Length; i++)
        {
            if (!int.TryParse(items[i].Trim(), out values[i])) return default;
        }
        return new WINDOWPLACEMENT
        {
            length = values[0], flags = values[1], showCmd = values[2],
            ptMinPosition_x = values[3], ptMinPosition_y = values[4],
            ptMaxPosition_x = values[5], ptMaxPosition_y = values[6],
            rcNormalPosition_left = values[7], rcNormalPosition_top = values[8],
            rcNormalPosition_right = values[9], rcNormalPosition_bottom = values[10],
        };
    }

    /// <summary>
    /// CSV にする
    /// </summary>
    internal string ToCsv()
    {
        return string.Join(",", length, flags, showCmd, ptMinPosition_x, ptMinPosition_y, ptMaxPosition_x, ptMaxPosition_y,
                           rcNormalPosition_left, rcNormalPosition_top, rcNormalPosition_right, rcNormalPosition_bottom);
    }
}

/// <summary>
/// DPI の補助
/// </summary>
public static class DpiHelper
{
    /// <summary>WM_DPICHANGED</summary>
    public const int DpiChanged = 0x02E0;

    [DllImport("user32.dll")]
    private static extern uint GetDpiForWindow(IntPtr hwnd);

    /// <summary>
    /// ウィンドウの表示倍率(DPI / 96)
    /// </summary>
    public static float GetDisplayScaleFactor(nint hwnd)
    {
        uint dpi = GetDpiForWindow(hwnd);
        return dpi == 0 ? 1.0f : dpi / 96.0f;
    }
}
