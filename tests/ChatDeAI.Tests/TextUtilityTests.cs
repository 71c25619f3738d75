/*
 * These tests check TextUtility.Wrap, which the chat window uses to fold bubble text into lines
 * joined with CRLF. From the expected output, full-width characters fill two columns and may break
 * anywhere, while a half-width word runs past the width to its next blank. Kinsoku characters move
 * to the allowed line, and an HTML tag is never split. Each test splits the result on CRLF and
 * compares it with the expected lines.
 */
namespace ChatDeAI.Tests;

using TextWrapper;

/// <summary>
/// TextUtility.Wrap:MainWindow.Reply と Send が吹き出しの文を折り返す処理
/// </summary>
public class TextUtilityTests
{
    /// <summary>
    /// Splitting only on CRLF means a lone LF left in the output would show up as part of a line.
    /// </summary>
    private static string[] Lines(string text, string indent, int width)
    {
        return TextUtility.Wrap(text, indent, width).Split("\r\n");
    }

    [Fact]
    public void Reply_IsWrappedAtTenthOfWindowWidth_AndJoinedWithBr()
    {
        // MainWindow.Reply: 幅 800 のウィンドウは 80 桁で折り返し、改行は <br> にする
        string reply = string.Join(" ", Enumerable.Repeat("ChatGPT answers in plain words.", 4));
        // A window width of 800 gives 800 * 0.10 = 80 columns.
        string html = TextUtility.Wrap(reply, "", (int)(800 * 0.10d)).Replace("\r\n", "<br>");

        string[] lines = html.Split("<br>");
        Assert.Equal(2, lines.Length);
        // Joining the lines again restores the reply exactly, so the blank at a break starts the
        // next line instead of being dropped.
        Assert.Equal(reply, string.Concat(lines));
        Assert.StartsWith(" ", lines[1]);
        Assert.True(lines[0].Length <= 80 + "answers".Length);
    }

    [Fact]
    public void FullWidthBreaksAnywhere_HalfWidthOnlyAtBlanks()
    {
        // Five full-width characters fill a width of 10, which shows that each one counts as two
        // columns.
        Assert.Equal(new[] { "あいうえお", "かきくけこ", "さしすせそ" }, Lines("あいうえおかきくけこさしすせそ", "", 10));
        // The first line is 25 characters at width 20: "jumps" crosses the limit, so the line ends
        // at the next blank.
        Assert.Equal(new[] { "The quick brown fox jumps", " over the lazy dog and", " keeps running far away" },
                     Lines("The quick brown fox jumps over the lazy dog and keeps running far away", "", 20));
        // 半角の単語の途中では切らず、全角との境目で切る
        Assert.Equal(new[] { "日本語とEnglishが", "混ざった文章の折", "り返しです" }, Lines("日本語とEnglishが混ざった文章の折り返しです", "", 16));
    }

    [Fact]
    public void LineStartAndLineEndCharacters_StayOffTheWrongEnd()
    {
        // 行頭禁則(。)は前の行に追い込み、行末禁則(「)は次の行に送る
        Assert.Equal(new[] { "あいうえお。", "かきくけこ" }, Lines("あいうえお。かきくけこ", "", 10));
        Assert.Equal(new[] { "あいうえ", "「かきくけ", "こ" }, Lines("あいうえ「かきくけこ", "", 10));
        Assert.Equal(new[] { "あいうえお、」", "かき" }, Lines("あいうえお、」かき", "", 10));
    }

    [Fact]
    public void TagPastTheWidth_IsKeptWhole()
    {
        // The tag starts inside the width but ends past it, yet it stays whole on the first line.
        Assert.Equal(new[] { "abcdefgh<b class=\"x\">bold</b>", " rest" }, Lines("abcdefgh<b class=\"x\">bold</b> rest", "", 10));
        // 閉じていない < はただの文字
        Assert.Equal(new[] { "a < b and", " c d" }, Lines("a < b and c d", "", 8));
    }

    [Fact]
    public void HardBreaks_AndInnerBlankLines_AreKept()
    {
        // The leading CRLF and the trailing LF add no line, the inner blank line is kept, and a
        // lone LF also breaks the line.
        Assert.Equal(new[] { "first", "", "third", "fourth" }, Lines("\r\nfirst\r\n\r\nthird\nfourth\n", "", 20));
    }

    [Fact]
    public void Indent_IsRepeated_AndMayTakeAtMostHalfTheWidth()
    {
        // Each line starts with the indent, and a continuation line also keeps the blank it broke
        // at, which gives "   jkl".
        Assert.Equal(new[] { "  abc def ghi", "   jkl mno pqr" }, Lines("abc def ghi jkl mno pqr", "  ", 12));
        // 字下げ 10 は幅 12 の半分を超えるので、字下げの後に 6 桁を確保する
        Assert.Equal(new[] { "          abc def", "           ghi jkl", "           mno pqr" },
                     Lines("abc def ghi jkl mno pqr", "          ", 12));
    }
}
