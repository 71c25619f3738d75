/*
 * Holds the application's settings as properties with defaults, and persists them as one flat XML
 * file under a Settings root in App.WorkPath. SaveSetting writes every property to a temporary
 * file, then moves it over the old one. LoadSetting scans for the first element and hands the
 * reader to GetSettings. GetSettings assigns each known child element to its property through
 * Libs.CheckValue, passing the current value as well. A new property needs a line in SaveSetting
 * and a case in GetSettings. ExtractHtml separately writes the embedded index.html into the work
 * folder once.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml;
using Libs = ControlLibrary.Libs;
using MsgBox = ControlLibrary.MsgBox;
using ViewModelBase = ControlLibrary.ViewModelBase;

namespace ChatDeAI.Properties {


    /// <summary>
    /// Singleton settings store persisted as XML in the work folder; Default is the only instance
    /// the program uses.
    /// </summary>
    internal sealed class Settings : ViewModelBase {
        /// <summary>
        /// Created once at type initialization; the methods read and write Default rather than
        /// this, so they act on the shared instance whichever instance calls them.
        /// </summary>
        private static Settings defaultInstance = new Settings();
        private const string _strFileName = "Setting.xml";
        private const string _strHtmlName = "index.html";

        #region プロパティ
        public static Settings Default { get { return defaultInstance; } }
        /// <summary>
        /// Set only from the file in GetSettings; SaveSetting writes a number computed from the
        /// assembly version instead.
        /// </summary>
        public int Version { get; private set; }
        public string MainWindow { get; set; } = string.Empty;
        /// <summary>
        /// Holds the string produced by Win32API.GetWindowPosition, which PopupColor parses with
        /// WINDOWPLACEMENT.CreateFromCsv.
        /// </summary>
        public string ColorDlg { get; set; } = string.Empty;
        public string CurrentFolder { get; set; } = string.Empty;
        public string CmdIcon { get; set; } = string.Empty;
        public string APIKey { get; set; } = string.Empty;
        public string ClaudiaKey { get; set; } = string.Empty;
        public string Character { get; set; } = string.Empty;
        public string BackColor { get; set; } = ChatDeAI.MainWindow.BACKCOLOR;
        public string InpBColor { get; set; } = ChatDeAI.MainWindow.INPBCOLOR;
        public string OutBColor { get; set; } = ChatDeAI.MainWindow.OUTBCOLOR;
        public int Scale { get; set; } = 100;
        public bool GPTMode { get; set; } = true;
        #endregion

        public Settings() { }

        // 作業フォルダに説明書(index.html)を展開する
        public string ExtractHtml()
        {
            // An existing file is never overwritten, and the path is returned whether or not
            // writing succeeded.
            string path = Path.Combine(App.WorkPath, _strHtmlName);
            if (false == File.Exists(path))
            {
                var assembly = Assembly.GetExecutingAssembly();
                try
                {
                    // リソースから書き出す
                    Stream? stream = assembly.GetManifestResourceStream("ChatDeAI.Resources.index.html");
                    // GetManifestResourceStream returns null when the resource name is not found,
                    // and then nothing is written.
                    if (stream != null)
                    {
                        using (var reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            using (var writer = new StreamWriter(path))
                            {
                                // WriteLine adds a line break after the resource text.
                                writer.WriteLine(reader.ReadToEnd());
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return path;
        }

        public void SaveSetting()
        {
            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            // Without an assembly version nothing is saved at all.
            if (ver == null) return;
            // Two-part number, for example version 2.1 gives 21.
            int version = ver.Major * 10 + ver.Minor;

            var settings = new XmlWriterSettings();
            settings.Indent = true;                         //改行して保存(する場合はtrue)
            settings.IndentChars = "    ";                //インデントに使う文字列※スペース4つ

            string xmlPath = Path.Combine(App.WorkPath, _strFileName);
            try
            {
                // The settings go to a temporary file that then replaces the old one, so an
                // exception partway through leaves the last saved file as it was.
                using (XmlWriter writer = XmlWriter.Create(xmlPath + ".tmp", settings))
                {
                    //ドキュメント作成
                    writer.WriteStartElement("Settings");       //Settingsの開始タグ

                    writer.WriteElementString("Version", version.ToString());

                    writer.WriteElementString("MainWindow", Default.MainWindow);
                    writer.WriteElementString("ColorDlg", Default.ColorDlg);
                    writer.WriteElementString("CurrentFolder", Default.CurrentFolder);
                    writer.WriteElementString("BackColor", Default.BackColor);
                    writer.WriteElementString("InpBColor", Default.InpBColor);
                    writer.WriteElementString("OutBColor", Default.OutBColor);
                    writer.WriteElementString("CmdIcon", Default.CmdIcon);
                    writer.WriteElementString("APIKey", Default.APIKey);
                    writer.WriteElementString("ClaudiaKey", Default.ClaudiaKey);
                    writer.WriteElementString("Character", Default.Character);
                    writer.WriteElementString("Scale", Default.Scale.ToString());
                    // Booleans are written as "True" or "False".
                    writer.WriteElementString("GPTMode", Default.GPTMode.ToString());

                    writer.WriteEndElement();                   //Settingsの終了タグ
                }
                // Passing true overwrites the existing file.
                File.Move(xmlPath + ".tmp", xmlPath, true);
            }
            catch (Exception e)
            {
                // Any failure is shown in a message box owned by the main window; the temporary
                // file may remain.
                MsgBox.Show(App.Current.MainWindow, e.Message, Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // 設定をセットする
        public void LoadSetting()
        {
            string xmlPath = Path.Combine(App.WorkPath, _strFileName);
            // ロード
            try
            {
                // A missing or malformed file throws into the catch, which sets only Character to
                // its default; properties read before the failure keep their values.
                using (XmlReader reader = XmlReader.Create(xmlPath))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Called on the first element, the Settings root; GetSettings then
                            // reads through all of the root's children.
                            GetSettings(reader);
                        }
                    }
                }
            }
            catch
            {
                // 既定値で再構築
                Default.Character = Resources.M_DefChara;
            }
        }

        //設定ファイルの読み取り
        private void GetSettings(XmlReader reader)
        {
            // Element names without a case are skipped; ReadString reads each known element's text
            // content.
            while (reader.Read())
            {
                // Settings要素の終了タグに出会ったらループを抜ける
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Settings")
                {
                    // Stops at the Settings end tag, leaving the outer loop to read any remaining
                    // nodes.
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "Version":
                            // CheckValue receives both the text read from the file and the current
                            // value, and its result replaces the property.
                            Default.Version = Libs.CheckValue(reader.ReadString(), Default.Version);
                            break;
                        case "MainWindow":
                            Default.MainWindow = Libs.CheckValue(reader.ReadString(), Default.MainWindow);
                            break;
                        case "ColorDlg":
                            Default.ColorDlg = Libs.CheckValue(reader.ReadString(), Default.ColorDlg);
                            break;
                        case "CurrentFolder":
                            Default.CurrentFolder = Libs.CheckValue(reader.ReadString(), Default.CurrentFolder);
                            break;
                        case "BackColor":
                            Default.BackColor = Libs.CheckValue(reader.ReadString(), Default.BackColor);
                            break;
                        case "InpBColor":
                            Default.InpBColor = Libs.CheckValue(reader.ReadString(), Default.InpBColor);
                            break;
                        case "OutBColor":
                            Default.OutBColor = Libs.CheckValue(reader.ReadString(), Default.OutBColor);
                            break;
                        case "CmdIcon":
                            Default.CmdIcon = Libs.CheckValue(reader.ReadString(), Default.CmdIcon);
                            break;
                        case "APIKey":
                            Default.APIKey = Libs.CheckValue(reader.ReadString(), Default.APIKey);
                            break;
                        case "ClaudiaKey":
                            Default.ClaudiaKey = Libs.CheckValue(reader.ReadString(), Default.ClaudiaKey);
                            break;
                        case "Character":
                            Default.Character = Libs.CheckValue(reader.ReadString(), Default.Character);
                            break;
                        case "Scale":
                            Default.Scale = Libs.CheckValue(reader.ReadString(), Default.Scale);
                            break;
                        case "GPTMode":
                            Default.GPTMode = Libs.CheckValue(reader.ReadString(), Default.GPTMode);
                            break;
                    }
                }
            }
        }
    }
}
