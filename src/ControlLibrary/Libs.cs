namespace ControlLibrary;

using System.IO;
using System.Text;

/// <summary>
/// 汎用の処理(起動引数・設定値・ストア判定)
/// </summary>
public static class Libs
{
    /// <summary>
    /// ストア(パッケージ)版として起動されたかどうか
    /// </summary>
    /// <param name="exe">実行ファイルのパス</param>
    /// <param name="package">パッケージ名(発行者.アプリ名)</param>
    /// <param name="pack">ストア版ならパッケージの LocalState フォルダ、それ以外は空文字</param>
    /// <returns>WindowsApps フォルダの下にあれば true</returns>
    public static bool GetStoreLocal(string exe, string package, out string pack)
    {
        pack = string.Empty;
        if (!exe.Split('\\', '/').Contains("WindowsApps", StringComparer.OrdinalIgnoreCase)) return false;

        var packages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages");
        if (Directory.Exists(packages))
        {
            var folder = Directory.GetDirectories(packages, package + "_*").FirstOrDefault();
            if (folder != null) pack = Path.Combine(folder, "LocalState");
        }
        return true;
    }

    /// <summary>
    /// 起動引数を分ける。カスタム プロトコル(url で始まる引数)はデコードしてコマンドラインとして分割する
    /// </summary>
    /// <param name="args">起動引数</param>
    /// <param name="url">カスタム プロトコルの接頭辞</param>
    /// <param name="cmd">プロトコルで渡されたコマンドライン</param>
    /// <returns>引数の並び</returns>
    public static IEnumerable<string> ArgumentSplit(string[] args, string url, out string cmd)
    {
        cmd = string.Empty;
        var result = new List<string>();
        foreach (var arg in args)
        {
            if (!arg.StartsWith(url, StringComparison.OrdinalIgnoreCase))
            {
                result.Add(arg);
                continue;
            }
            cmd = Uri.UnescapeDataString(arg.Substring(url.Length));
            result.AddRange(SplitCommandLine(cmd));
        }
        return result;
    }

    /// <summary>
    /// コマンドラインを空白で分ける(ダブルクォートで囲んだ部分はひとまとまり)
    /// </summary>
    private static IEnumerable<string> SplitCommandLine(string line)
    {
        var word = new StringBuilder();
        bool quote = false, any = false;
        foreach (char ch in line)
        {
            if (ch == '"')
            {
                quote = !quote;
                any = true;
            }
            else if (char.IsWhiteSpace(ch) && !quote)
            {
                if (any) yield return word.ToString();
                word.Clear();
                any = false;
            }
            else
            {
                word.Append(ch);
                any = true;
            }
        }
        if (any) yield return word.ToString();
    }

    /// <summary>文字列の設定値(空なら既定値)</summary>
    public static string CheckValue(string value, string def)
    {
        return string.IsNullOrEmpty(value) ? def : value;
    }

    /// <summary>整数の設定値(変換できなければ既定値)</summary>
    public static int CheckValue(string value, int def)
    {
        return int.TryParse(value, out int result) ? result : def;
    }

    /// <summary>真偽の設定値(変換できなければ既定値)</summary>
    public static bool CheckValue(string value, bool def)
    {
        return bool.TryParse(value, out bool result) ? result : def;
    }

    /// <summary>
    /// start と end に挟まれた文字列を取り出す
    /// </summary>
    /// <returns>どちらかが見つからなければ false</returns>
    public static bool GetText(out string text, string src, string start, string end)
    {
        text = string.Empty;
        int top = src.IndexOf(start, StringComparison.Ordinal);
        if (top < 0) return false;
        top += start.Length;
        int last = src.IndexOf(end, top, StringComparison.Ordinal);
        if (last < 0) return false;
        text = src.Substring(top, last - top);
        return true;
    }
}
