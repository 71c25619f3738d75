/*
 * These tests cover the ControlLibrary helpers that run without WPF. They check how start-up
 * arguments are split, including a percent-encoded custom-protocol command line, and how setting
 * strings are parsed against a default. They also check how text is cut between two markers and
 * how the work folder is chosen for a packaged or a plain install. Two tests change process-wide
 * state, an environment variable and the thread cultures, and restore it in finally blocks so
 * later tests see the original values.
 */
namespace ChatDeAI.Tests;

using System.Globalization;
using ControlLibrary;

/// <summary>
/// ControlLibrary の WPF に触れない部分:App の起動引数・作業フォルダ・言語、Settings の読み込み、FileSave の切り出し
/// </summary>
public class LibsTests
{
    private const string ArgsURL = "chatdeai-args:";

    [Fact]
    public void ArgumentSplit_KeepsPlainArguments_AndSplitsTheProtocolCommandLine()
    {
        // With no protocol argument, every item comes back unchanged and the out command line is
        // the empty string.
        var plain = Libs.ArgumentSplit(new[] { "/en", "hello world", "last" }, ArgsURL, out string none);
        Assert.Equal(new[] { "/en", "hello world", "last" }, plain);
        Assert.Equal("", none);

        // カスタム プロトコルはデコードしてから、空白で分ける(ダブルクォートはひとまとまり)
        var args = Libs.ArgumentSplit(new[] { "CHATDEAI-ARGS:/en%20%22big%20world%22%20%20x", "last" }, ArgsURL, out string cmd);
        // The decoded command line still holds its quotes and both blanks, since %20 decodes to a
        // blank and %22 to a double quote.
        Assert.Equal("/en \"big world\"  x", cmd);
        // After splitting, the quoted part becomes one argument without its quotes and the double
        // blank yields no empty item. The ordinary argument that followed the protocol one is
        // appended after the split words.
        Assert.Equal(new[] { "/en", "big world", "x", "last" }, args);
    }

    [Fact]
    public void CheckValue_ParsesOrKeepsTheDefault()
    {
        // The result takes the type of the default. Text that fails to parse, such as "12x" or
        // "yes", keeps the default, and an empty string keeps a string default.
        Assert.Equal(120, Libs.CheckValue("120", 100));
        Assert.Equal(100, Libs.CheckValue("12x", 100));
        Assert.False(Libs.CheckValue("False", true));
        Assert.True(Libs.CheckValue("yes", true));
        Assert.Equal("#112233", Libs.CheckValue("#112233", "#83aff0"));
        Assert.Equal("#83aff0", Libs.CheckValue("", "#83aff0"));
    }

    [Fact]
    public void GetText_CutsBetweenMarkers_OrFailsWhenOneIsMissing()
    {
        const string html = "<html><head><style>x</style></head><body><p>a</p></body></html>";
        Assert.True(Libs.GetText(out string head, html, "<head>", "</head>"));
        Assert.Equal("<style>x</style>", head);
        Assert.True(Libs.GetText(out string body, html, "<body>", "</body>"));
        Assert.Equal("<p>a</p>", body);

        // A missing start marker or a missing end marker makes GetText return false.
        Assert.False(Libs.GetText(out _, html, "<main>", "</body>"));
        Assert.False(Libs.GetText(out _, html, "<body>", "</main>"));
        // 終わりの印は始まりの印より後ろだけを探す
        Assert.False(Libs.GetText(out _, "</b> <b>", "<b>", "</b>"));
    }

    [Fact]
    public void GetStoreLocal_AndGetFilePath_GiveTheWorkFolder()
    {
        var asm = typeof(Libs).Assembly;
        // The test assembly does not run from a package folder, so no package is found, pack is
        // "", and GetFilePath falls back to the assembly's own directory.
        Assert.False(Libs.GetStoreLocal(asm.Location, "ExamplePublisher.ChatDeAI", out string pack));
        Assert.Equal("", pack);
        Assert.Equal(Path.GetDirectoryName(asm.Location), AssemblyData.GetFilePath(asm, pack));

        // ストア版:%LOCALAPPDATA%\Packages\<パッケージ>_<発行者 ID>\LocalState
        string local = Directory.CreateTempSubdirectory().FullName;
        // The per-user data folder is pointed at an empty temp directory through this variable,
        // and the expected path is then built under that directory.
        string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME") ?? "";
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", local);
        try
        {
            // The Beta folder shares the package-name prefix. The lookup must therefore match the
            // full package name plus the publisher ID taken after "__" in the exe path, and not
            // just the prefix.
            Directory.CreateDirectory(Path.Combine(local, "Packages", "ExamplePublisher.ChatDeAIBeta_x1"));
            Directory.CreateDirectory(Path.Combine(local, "Packages", "ExamplePublisher.ChatDeAI_8wekyb3d8bbwe"));
            string exe = @"C:\Program Files\WindowsApps\ExamplePublisher.ChatDeAI_1.0.0.0_x64__8wekyb3d8bbwe\ChatDeAI.exe";
            Assert.True(Libs.GetStoreLocal(exe, "ExamplePublisher.ChatDeAI", out pack));
            string expected = Path.Combine(local, "Packages", "ExamplePublisher.ChatDeAI_8wekyb3d8bbwe", "LocalState");
            Assert.Equal(expected, pack);
            Assert.Equal(expected, AssemblyData.GetFilePath(asm, pack));
        }
        finally
        {
            // When the variable was unset or empty before the test, null removes it rather than
            // leaving it set to an empty value.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", old == "" ? null : old);
            Directory.Delete(local, true);
        }
    }

    [Fact]
    public void SetCultureInfo_SetsTheNamedOrTheCurrentCulture()
    {
        var before = CultureInfo.CurrentUICulture;
        try
        {
            var en = Language.SetCultureInfo("en-US");
            Assert.Equal("en-US", en.Name);
            Assert.Equal(en, CultureInfo.CurrentUICulture);
            Assert.Equal(en, CultureInfo.CurrentCulture);
            // Besides the current thread, the default for new threads is also set, which is why
            // the finally block clears it.
            Assert.Equal(en, CultureInfo.DefaultThreadCurrentUICulture);

            // 空なら今の UI カルチャのまま(null にはしない)
            Assert.Same(CultureInfo.CurrentUICulture, Language.SetCultureInfo(""));
        }
        finally
        {
            CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture = before;
            // Without clearing these defaults, the culture set above would leak into threads that
            // later tests start.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
        }
    }
}
