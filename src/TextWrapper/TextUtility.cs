/*
 * Wraps text to a display width measured with StringEx.Width. Line breaks are first reduced to \r,
 * then each output line is filled one character at a time until the width reaches the limit.
 * Anything from "<" through the next ">" is taken whole. At the limit, CanLineBreak may let the
 * line run on. The line-start and line-end rules then move a character onto the line or push it to
 * the next one. Whitespace-only lines are dropped.
 */
namespace TextWrapper;

using System;
using System.Text;

/// <summary>
/// 文字列の折り返し
/// </summary>
public static class TextUtility
{
    /// <summary>
    /// 指定した幅でテキストを折り返す
    /// </summary>
    /// <param name="text">元のテキスト</param>
    /// <param name="indent">各行の先頭に付ける字下げ</param>
    /// <param name="maxWidth">1行の最大幅</param>
    /// <returns>折り返したテキスト</returns>
    public static string Wrap(string text, string indent, int maxWidth)
    {
        var result = new StringBuilder();

        // 字下げが大きすぎるときは、最低でも半分の幅は確保する
        int limit = maxWidth;
        // An indent wider than half the width raises the limit so that half still remains: with
        // maxWidth 40 and an indent of width 30, 10 is less than 20, so the limit becomes 30 + 20
        // = 50.
        if (maxWidth - StringEx.Width(indent) < maxWidth / 2)
        {
            limit = StringEx.Width(indent) + maxWidth / 2;
        }

        // 改行コードは「\r」に統一しておく
        string source = text.Trim(Environment.NewLine.ToCharArray()).Replace("\r\n", "\r").Replace("\n", "\r");
        int pos = 0;

        while (pos < source.Length)
        {
            // Breaks are added only between lines, never after the last one.
            if (result.Length > 0)
            {
                StringEx.LineBreak(result, 1);
            }

            bool hardBreak = false;
            var line = new StringBuilder(indent);

            while (true)
            {
                string current = StringEx.SafeSubstring(source, pos, 1);
                if (current == "\r")
                {
                    hardBreak = true;
                    pos++;
                    break;
                }

                line.Append(current);
                pos++;

                // タグは途中で切らずにまとめて取り込む
                if (current == "<")
                {
                    // A "<" pulls in everything up to and including the next ">", so a tag is
                    // never split. Without a closing ">", only the "<" is taken.
                    int close = StringEx.SafeSubstring(source, pos).IndexOf('>');
                    if (close != -1)
                    {
                        line.Append(StringEx.SafeSubstring(source, pos, close + 1));
                        pos += close + 1;
                    }
                }

                string next = StringEx.SafeSubstring(source, pos, 1);
                // A break right after the current character ends the line and is consumed, so it
                // doesn't start an empty line.
                if (next == "\r")
                {
                    hardBreak = true;
                    pos++;
                    break;
                }

                // 幅に余裕があり、まだ続きがあるなら次の文字へ
                if (StringEx.Width(line) < limit && pos < source.Length)
                {
                    continue;
                }

                // At the limit, CanLineBreak refuses to break between two characters of width 1. A
                // run of ASCII letters therefore grows past the limit until a space, a wider
                // character or the end of the text.
                if (CanLineBreak(current, next))
                {
                    break;
                }
            }

            // Only width-based breaks are adjusted. Line-start prohibited characters are appended
            // even beyond the limit.
            if (!hardBreak)
            {
                // 行頭禁則文字はこの行に追い込む
                while (StringEx.IsTop_NoTopChar(StringEx.SafeSubstring(source, pos, 1)))
                {
                    line.Append(StringEx.SafeSubstring(source, pos, 1));
                    pos++;
                }

                // 行末禁則文字は次の行に送る
                if (line.Length > indent.Length + 1
                    && StringEx.IsEnd_NoEndChar(StringEx.SafeSubstring(line.ToString(), line.Length - 1, 1)))
                {
                    // A line ending in a line-end prohibited character gives it back: pos steps
                    // back one so the character starts the next line. The length check keeps at
                    // least one character after the indent.
                    line = new StringBuilder(StringEx.SafeSubstring(line.ToString(), 0, line.Length - 1));
                    pos--;
                }
            }

            // Whitespace-only lines are not appended.
            if (!string.IsNullOrWhiteSpace(line.ToString()))
            {
                result.Append(line);
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// 2文字の間で改行できるかどうか
    /// </summary>
    /// <param name="prevChar">前の文字</param>
    /// <param name="nextChar">次の文字</param>
    /// <returns>改行できるならtrue</returns>
    private static bool CanLineBreak(string prevChar, string nextChar)
    {
        // A break is always allowed before whitespace or at the end of the text, where nextChar is
        // empty.
        if (string.IsNullOrWhiteSpace(nextChar))
        {
            return true;
        }

        if (prevChar == "\r")
        {
            return true;
        }

        // 半角同士の間では改行しない
        if (StringEx.Width(prevChar) == 1)
        {
            // Two characters of width 1 stay together; every other pair may be split.
            if (StringEx.Width(nextChar) == 1)
            {
                return false;
            }
            return true;
        }

        return true;
    }
}
