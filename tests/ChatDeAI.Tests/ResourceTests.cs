/*
 * These tests read the app's resx files and its chat page template from the source tree and check
 * the names, selectors and literal strings that the code relies on. Resource names are taken from
 * the GetString calls in the generated designer file and looked up in each resx file. The page's
 * style rules are checked by position, so changing the stylesheet's order or its literals makes
 * these tests fail.
 */
namespace ChatDeAI.Tests;

using System.Text.RegularExpressions;
using System.Xml.Linq;
using ControlLibrary;

/// <summary>
/// 画面の文字列(resx)と、チャットを表示するページ(index.html)の、コードが頼る中身
/// </summary>
public class ResourceTests
{
    /// <summary>
    /// The source folder is found by walking up from the test output directory, so the tests read
    /// the checked-in files rather than copies made by the build.
    /// </summary>
    private static readonly string Program = Path.Combine(FindRoot(), "src", "ChatDeAI");

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "ChatDeAI.slnx"))) dir = dir.Parent!;
        return dir.FullName;
    }

    /// <summary>
    /// Each data element maps its name attribute to its value text. A duplicate name would make
    /// ToDictionary throw.
    /// </summary>
    private static Dictionary<string, string> ReadResx(string name)
    {
        return XDocument.Load(Path.Combine(Program, "Properties", name)).Root!.Elements("data")
            .ToDictionary(d => (string)d.Attribute("name")!, d => (string)d.Element("value")!);
    }

    [Theory]
    [InlineData("Resources.resx")]
    [InlineData("Resources.en.resx")]
    public void EveryNameTheDesignerReads_HasAText(string resx)
    {
        string designer = File.ReadAllText(Path.Combine(Program, "Properties", "Resources.Designer.cs"));
        var names = Regex.Matches(designer, "GetString\\(\"(\\w+)\"").Select(m => m.Groups[1].Value).ToList();
        var texts = ReadResx(resx);

        // The fixed count catches a change to the designer file, or a regex that stops matching
        // its GetString calls.
        Assert.Equal(51, names.Count);
        // GetValueOrDefault gives null for a missing key, so a missing name and a blank text both
        // fail, and the key is shown as the message.
        Assert.All(names, n => Assert.False(string.IsNullOrWhiteSpace(texts.GetValueOrDefault(n)), n));

        // FileSave の SaveFileDialog.Filter:「説明|パターン」の組で、.html と .pdf
        string[] filter = texts["M_File"].Split('|');
        // The filter alternates description and pattern, so an odd count means a broken pair.
        Assert.True(filter.Length % 2 == 0);
        Assert.Contains("*.html", filter);
        Assert.Contains("*.pdf", filter);
    }

    [Fact]
    public void Page_HasTheStyleRulesAndLiteralsTheCodeRewrites()
    {
        string html = File.ReadAllText(Path.Combine(Program, "Resources", "index.html"));
        // FileSave が head と body を切り出せること
        Assert.True(Libs.GetText(out string head, html, "<head>", "</head>"));
        Assert.True(Libs.GetText(out _, html, "<body>", "</body>"));

        Assert.True(Libs.GetText(out string css, head, "<style>", "</style>"));
        // Splitting on '}' makes rules[i] hold the i-th rule up to its closing brace, so every
        // index below depends on the stylesheet's order.
        string[] rules = css.Split('}');
        void Rule(int index, string selector, string literal)
        {
            Assert.Equal(selector, rules[index].Split('{')[0].Trim());
            Assert.Contains(literal, rules[index]);
            // FileSave の置き換えはこの文字列が1か所だけのときに正しい
            Assert.Single(Regex.Matches(head, Regex.Escape(literal)));
        }
        Rule(0, "body", "background-color: #83aff0");
        Rule(2, "#box2", "color: #ffffff");
        Rule(4, ".icon", "background-image: url(");
        Rule(5, ".output", "background: #edf1ee");
        Rule(6, ".output::before", "border-right: 18px solid #edf1ee");
        Rule(12, ".input", "background: #80ff00");
        Rule(13, ".input::after", "border-left: 18px solid #80ff00");

        // アイコンの url( は head で最初のもので、"(...);" で閉じる
        int url = head.IndexOf("url(");
        Assert.True(url > 0 && url < head.IndexOf(".output"));
        // The first ')' after the icon's url( must be the one in ");", so the URL itself contains
        // no ')'.
        Assert.Equal(head.IndexOf(')', url), head.IndexOf(");", url));

        // Reply と Send が使うクラス
        Assert.All(new[] { ".result", ".error", "#box1" }, s => Assert.Contains(s, css));
    }
}
