namespace ControlLibrary;

using System.Diagnostics;
using System.IO;

/// <summary>
/// ブラウザ(WebView2)の実行環境
/// </summary>
public static class Browser
{
    private const string SetupFile = "MicrosoftEdgeWebview2Setup.exe";
    private const string DownloadUrl = "https://developer.microsoft.com/microsoft-edge/webview2/";

    /// <summary>
    /// WebView2 ランタイムのインストーラを起動する
    /// </summary>
    /// <param name="workPath">インストーラ(MicrosoftEdgeWebview2Setup.exe)を置くフォルダ</param>
    /// <returns>インストールが成功したら true。インストーラがなければダウンロード ページを開いて false</returns>
    public static bool WebView2Setup(string workPath)
    {
        string setup = Path.Combine(workPath, SetupFile);
        if (File.Exists(setup))
        {
            using var process = Process.Start(new ProcessStartInfo(setup, "/install") { UseShellExecute = true });
            if (process == null) return false;
            process.WaitForExit();
            return process.ExitCode == 0;
        }
        Process.Start(new ProcessStartInfo(DownloadUrl) { UseShellExecute = true });
        return false;
    }
}
