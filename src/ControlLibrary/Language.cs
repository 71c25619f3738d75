namespace ControlLibrary;

using System.Globalization;

/// <summary>
/// 表示言語
/// </summary>
public static class Language
{
    /// <summary>
    /// カルチャをスレッドとアプリの既定に設定する
    /// </summary>
    /// <param name="name">カルチャ名(空なら現在の UI カルチャ)</param>
    /// <returns>設定したカルチャ</returns>
    public static CultureInfo SetCultureInfo(string name)
    {
        var culture = string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : new CultureInfo(name);
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        return culture;
    }
}
