namespace TextWrapper;

using System;
using System.Text;

/// <summary>
/// 文字列の補助(表示幅・禁則・安全な切り出し)
/// </summary>
public static class StringEx
{
    /// <summary>行頭に来てはいけない文字</summary>
    private const string NoTopChars = "、。，．・：；？！ー」』）］｝〉》ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ,.:;?!)]}";

    /// <summary>行末に来てはいけない文字</summary>
    private const string NoEndChars = "「『（［｛〈《([{";

    /// <summary>
    /// 表示幅(半角1、全角2)
    /// </summary>
    public static int Width(string text)
    {
        int width = 0;
        foreach (char ch in text)
        {
            width += CharWidth(ch);
        }
        return width;
    }

    /// <summary>
    /// 表示幅(半角1、全角2)
    /// </summary>
    public static int Width(StringBuilder text)
    {
        return Width(text.ToString());
    }

    /// <summary>
    /// 改行(\r\n)を n 回追加する
    /// </summary>
    public static void LineBreak(StringBuilder sb, int n)
    {
        for (int i = 0; i < n; i++)
        {
            sb.Append("\r\n");
        }
    }

    /// <summary>
    /// 範囲外でも例外にならない Substring
    /// </summary>
    public static string SafeSubstring(string text, int start)
    {
        return SafeSubstring(text, start, text.Length);
    }

    /// <summary>
    /// 範囲外でも例外にならない Substring
    /// </summary>
    public static string SafeSubstring(string text, int start, int length)
    {
        if (start < 0) start = 0;
        if (start >= text.Length || length <= 0) return string.Empty;
        return text.Substring(start, Math.Min(length, text.Length - start));
    }

    /// <summary>
    /// 行頭禁則文字かどうか
    /// </summary>
    public static bool IsTop_NoTopChar(string ch)
    {
        return ch.Length > 0 && NoTopChars.Contains(ch);
    }

    /// <summary>
    /// 行末禁則文字かどうか
    /// </summary>
    public static bool IsEnd_NoEndChar(string ch)
    {
        return ch.Length > 0 && NoEndChars.Contains(ch);
    }

    /// <summary>
    /// 1文字の表示幅:全角(日本語・全角形)は2、それ以外は1
    /// </summary>
    private static int CharWidth(char ch)
    {
        if (char.IsLowSurrogate(ch)) return 0;              // サロゲートペアは上位で2
        if (char.IsHighSurrogate(ch)) return 2;
        return (ch >= 0x1100 && ch <= 0x115F)               // ハングル字母
            || (ch >= 0x2E80 && ch <= 0xA4CF)               // CJK 記号・かな・漢字
            || (ch >= 0xAC00 && ch <= 0xD7A3)               // ハングル
            || (ch >= 0xF900 && ch <= 0xFAFF)               // CJK 互換漢字
            || (ch >= 0xFE30 && ch <= 0xFE4F)               // CJK 互換形
            || (ch >= 0xFF00 && ch <= 0xFF60)               // 全角形
            || (ch >= 0xFFE0 && ch <= 0xFFE6) ? 2 : 1;
    }
}
