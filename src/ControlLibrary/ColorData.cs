namespace ControlLibrary;

using System.Globalization;
using System.Reflection;
using System.Windows.Media;

/// <summary>
/// 色とその名前
/// </summary>
public class ColorData
{
    /// <summary>Colors の色の名前(同じ色は最初の名前)</summary>
    private static readonly Dictionary<Color, string> Names = CreateNames();

    public Color Code { get; }

    /// <summary>色の名前:指定した名前、なければ Colors の名前、それもなければ "#rrggbb"</summary>
    public string Name { get; }

    public ColorData(Color code, string name)
    {
        Code = code;
        Name = !string.IsNullOrEmpty(name) ? name : Names.TryGetValue(code, out var known) ? known : ColorString(code);
    }

    /// <summary>
    /// 色を "#rrggbb"(小文字)にする
    /// </summary>
    public static string ColorString(Color code)
    {
        return $"#{code.R:x2}{code.G:x2}{code.B:x2}";
    }

    /// <summary>
    /// 文字列を色にする(変換できなければ def)
    /// </summary>
    public static Color ConvertColor(string text, Color def)
    {
        return ColorCheck.Convert(text, out Color color) ? color : def;
    }

    private static Dictionary<Color, string> CreateNames()
    {
        var names = new Dictionary<Color, string>();
        foreach (var property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
        {
            if (property.GetValue(null) is Color color) names.TryAdd(color, property.Name);
        }
        return names;
    }
}

/// <summary>
/// 色の文字列の判定
/// </summary>
public static class ColorCheck
{
    /// <summary>
    /// "#rgb"、"#rrggbb"、"#aarrggbb" または色の名前を色にする
    /// </summary>
    /// <returns>変換できたら true</returns>
    public static bool Convert(string text, out Color color)
    {
        color = Colors.Black;
        text = text.Trim();
        if (text.StartsWith('#'))
        {
            string hex = text.Substring(1);
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => $"{c}{c}"));
            if (hex.Length == 6) hex = "ff" + hex;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, null, out uint argb)) return false;

            color = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            return true;
        }
        if (text.Length == 0) return false;

        var property = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
        if (property?.GetValue(null) is not Color named) return false;
        color = named;
        return true;
    }

    /// <summary>
    /// 背景色に読みやすい文字色(明るい背景なら黒、暗い背景なら白)
    /// </summary>
    public static Color chooseTextColor(Color back)
    {
        int luminance = (back.R * 299 + back.G * 587 + back.B * 114) / 1000;
        return luminance >= 128 ? Colors.Black : Colors.White;
    }
}
