/*
 * Runs application startup in a fixed order. It decides from the executable path whether this is a
 * packaged store install and resolves the working folder, then reads startup arguments for a
 * culture switch and an initial prompt. It applies the culture, hooks the Windows colour theme and
 * checks for the WebView2 runtime, loading settings and opening MainWindow only if the runtime is
 * there. Start, WorkPath and StoreApp are static so MainWindow can read them later. WorkPath must
 * be set before WebView2Check and MainWindow use it. OnExit releases the theme hook installed
 * here.
 */
namespace ChatDeAI;

using ControlLibrary;
using Microsoft.Web.WebView2.Core;
using System.IO;
using System.Reflection;
using System.Windows;
using ChatDeAI.Properties;
using TextWrapper;

/// <summary>
/// App.xaml の相互作用ロジック
/// </summary>
public partial class App : Application
{
    /// <summary>カスタム プロトコルの接頭辞</summary>
    public const string ArgsURL = "chatdeai-args:";

    /// <summary>起動パラメータ</summary>
    /// <remarks>System.Environment.GetCommandLineArgsは「画面リーダーソフトで読みがうまく動かない」など問題があるみたい。「StartupEventArgs」経由で</remarks>
    public static string Start { get; private set; } = string.Empty;

    /// <summary>アプリケーションのフルパス</summary>
    public static string WorkPath { get; private set; } = string.Empty;

    /// <summary>ストア アプリかどうか</summary>
    public static bool StoreApp { get; private set; } = false;

    /// <summary>
    /// アプリケーションの初期化
    /// </summary>
    /// <param name="e"><see cref="StartupEventArgs"/></param>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // ストアアプリかどうかはすぐに判断しておく
        string pack;
        // The first command-line element is the executable path. GetStoreLocal decides from it
        // whether this is a store install and outputs pack, which GetFilePath needs on the next
        // line to resolve WorkPath, so these two calls must stay in this order.
        StoreApp = ControlLibrary.Libs.GetStoreLocal(Environment.GetCommandLineArgs()[0], "ExamplePublisher.ChatDeAI", out pack); // ストア判断用
        WorkPath = AssemblyData.GetFilePath(Assembly.GetExecutingAssembly(), pack);

        // 起動時引数を処理する
        var culture = string.Empty;
        // Arguments are split together with the custom-protocol prefix, so a launch through the
        // chatdeai-args: scheme gives the same tokens as a plain command line. /ja and /en, in any
        // case, only pick the culture. Every other token overwrites Start, so the last one wins:
        // the tokens /en and hello give culture en-US and Start "hello".
        foreach (string arg in Libs.ArgumentSplit(e.Args, ArgsURL, out _))
        {
            // 国際化
            switch (arg.ToLower())
            {
                // 日本語
                case "/ja":
                    culture = "ja-JP";
                    continue;

                case "/en":
                    culture = "en-US";
                    continue;
            }

            Start = arg.Trim();
        }

        // カルチャ情報の適用
        ChatDeAI.Properties.Resources.Culture = Language.SetCultureInfo(culture);

        // Windowsの色に合わせる
        ColorTheme.DllHook();

        // WebView2の実行環境が揃っているかチェックする
        if (!WebView2Check())
        {
            // Without a usable runtime the app stops here, before settings are loaded or any
            // window exists.
            Current.Shutdown();
            return;
        }

        // 設定
        ChatDeAI.Properties.Settings.Default.LoadSetting();

        // カレントパス
        if (Directory.Exists(Settings.Default.CurrentFolder))
        {
            // The saved folder is applied only while it still exists, after LoadSetting has read it.
            Directory.SetCurrentDirectory(Settings.Default.CurrentFolder);
        }

        // Claudia は環境変数にキーを登録しておく
        if (!string.IsNullOrEmpty(Settings.Default.ClaudiaKey))
        {
            // The Anthropic client in MainWindow.Claudia3 is created without an explicit key, so
            // the saved key is handed over through this variable before the first request can be
            // made.
            Environment.SetEnvironmentVariable("ANTHROPIC_API_KEY", Settings.Default.ClaudiaKey);
        }

        // 起動
        new MainWindow().Show();
    }
    /// <summary>
    /// 後始末
    /// </summary>
    /// <param name="e"><see cref="ExitEventArgs"/></param>
    protected override void OnExit(ExitEventArgs e)
    {
        // Windowsの色に合わせる(後始末)
        ColorTheme.DllFree();

        base.OnExit(e);
    }

    /// <summary>
    /// WebView2の実行環境が揃っているかチェックする
    /// </summary>
    /// <returns>利用できるならtrue</returns>
    private bool WebView2Check()
    {
        try
        {
            // Only the exception matters: the returned version string is discarded. Any other
            // exception type is not caught and leaves OnStartup.
            CoreWebView2Environment.GetAvailableBrowserVersionString();

            // ここに来たら何かインストール済みらしい
        }
        catch (WebView2RuntimeNotFoundException)
        {
            // ランタイムが入っていない場合インストーラを仕込んで終了
            return Browser.WebView2Setup(WorkPath);
        }

        return true;
    }

    // アプリケーション情報の表示
    public static void AboutDlg(nint hwnd)
    {
        // Nothing is shown when the assembly carries no version.
        var vi = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        if (vi == null) return;

        // Version is parsed with the invariant culture so the "." separator parses under any
        // current culture: Major 1 and Minor 5 give the text "1.5" and the number 1.5.
        var kv = new VersionInfo
        {
            Title = $"{ChatDeAI.Properties.Resources.AppName} Version {vi.Major}.{vi.Minor}",
            Version = double.Parse($"{vi.Major}.{vi.Minor}", System.Globalization.CultureInfo.InvariantCulture), // ストアで使われる番号
            VectorUrl = "https://www.vector.co.jp/soft/winnt/net/se526381.html",
            Copyright = "Copyright 2024.",
            IconImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/icon.ico")),
        };
        var dlg = new AboutDialog(kv);
        dlg.Show3(hwnd);
    }
}
