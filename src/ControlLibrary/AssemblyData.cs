namespace ControlLibrary;

using System.IO;
using System.Reflection;

/// <summary>
/// アセンブリの情報
/// </summary>
public static class AssemblyData
{
    /// <summary>
    /// 作業フォルダ:ストア版のフォルダ(pack)があればそれ、なければアセンブリのフォルダ
    /// </summary>
    public static string GetFilePath(Assembly asm, string pack)
    {
        if (!string.IsNullOrEmpty(pack)) return pack;
        return Path.GetDirectoryName(asm.Location) ?? string.Empty;
    }
}
