namespace ChatDeAI.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは ResGen または Visual Studio のようなツールを使用して StronglyTypedResourceBuilder
    // クラスから自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ChatDeAI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Chat de AI に類似したブランドなどを参照します。
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [OpenAI] APIKey が指定されていません に類似したブランドなどを参照します。
        /// </summary>
        public static string E_APIKey {
            get {
                return ResourceManager.GetString("E_APIKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラーが発生しました に類似したブランドなどを参照します。
        /// </summary>
        public static string E_Failure {
            get {
                return ResourceManager.GetString("E_Failure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効なキーコードです に類似したブランドなどを参照します。
        /// </summary>
        public static string E_KeyCode {
            get {
                return ResourceManager.GetString("E_KeyCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PDF保存ダイアログオブジェクトが作成できませんでした に類似したブランドなどを参照します。
        /// </summary>
        public static string E_PdfSave {
            get {
                return ResourceManager.GetString("E_PdfSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [OpenAI] 応答エラー に類似したブランドなどを参照します。
        /// </summary>
        public static string E_Response {
            get {
                return ResourceManager.GetString("E_Response", resourceCulture);
            }
        }
        
        /// <summary>
        ///   WebView2 Runtime をインストールしてください に類似したブランドなどを参照します。
        /// </summary>
        public static string E_WebView2 {
            get {
                return ResourceManager.GetString("E_WebView2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   全体 に類似したブランドなどを参照します。
        /// </summary>
        public static string L_Back1 {
            get {
                return ResourceManager.GetString("L_Back1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力欄 に類似したブランドなどを参照します。
        /// </summary>
        public static string L_Back2 {
            get {
                return ResourceManager.GetString("L_Back2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力欄 に類似したブランドなどを参照します。
        /// </summary>
        public static string L_Back3 {
            get {
                return ResourceManager.GetString("L_Back3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リセット に類似したブランドなどを参照します。
        /// </summary>
        public static string L_Reset {
            get {
                return ResourceManager.GetString("L_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   全選択 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Allsel {
            get {
                return ResourceManager.GetString("M_Allsel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   背景色 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_BackColor {
            get {
                return ResourceManager.GetString("M_BackColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   背景色を初期化 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_BackReset {
            get {
                return ResourceManager.GetString("M_BackReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Cancel {
            get {
                return ResourceManager.GetString("M_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャラクター に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Character {
            get {
                return ResourceManager.GetString("M_Character", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャラクターを初期化 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_CharReset {
            get {
                return ResourceManager.GetString("M_CharReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Claudeモードに変更 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_ClaudeMode {
            get {
                return ResourceManager.GetString("M_ClaudeMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   閉じる に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Close {
            get {
                return ResourceManager.GetString("M_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   完了 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Complete {
            get {
                return ResourceManager.GetString("M_Complete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コピー に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Copy {
            get {
                return ResourceManager.GetString("M_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャラクター初期状態に戻す に類似したブランドなどを参照します。
        /// </summary>
        public static string M_DefChara {
            get {
                return ResourceManager.GetString("M_DefChara", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Enter で送信 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Enter {
            get {
                return ResourceManager.GetString("M_Enter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   夕方 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Evening {
            get {
                return ResourceManager.GetString("M_Evening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイル に類似したブランドなどを参照します。
        /// </summary>
        public static string M_File {
            get {
                return ResourceManager.GetString("M_File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GPTモードに変更 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_GPTMode {
            get {
                return ResourceManager.GetString("M_GPTMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   こんにちは に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Hello {
            get {
                return ResourceManager.GetString("M_Hello", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アイコン に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Icon {
            get {
                return ResourceManager.GetString("M_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アイコンを初期化 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_IconReset {
            get {
                return ResourceManager.GetString("M_IconReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   画像 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Image {
            get {
                return ResourceManager.GetString("M_Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   解析に変更 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_ImageMode {
            get {
                return ResourceManager.GetString("M_ImageMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最大化 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Maxm {
            get {
                return ResourceManager.GetString("M_Maxm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最小化 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Mini {
            get {
                return ResourceManager.GetString("M_Mini", resourceCulture);
            }
        }
        
        /// <summary>
        ///   朝 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Morning {
            get {
                return ResourceManager.GetString("M_Morning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   移動 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Move {
            get {
                return ResourceManager.GetString("M_Move", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PDF保存中です に類似したブランドなどを参照します。
        /// </summary>
        public static string M_PdfProg {
            get {
                return ResourceManager.GetString("M_PdfProg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PDFを保存 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_PdfSaved {
            get {
                return ResourceManager.GetString("M_PdfSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   印刷プレビュー に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Print {
            get {
                return ResourceManager.GetString("M_Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   送る に類似したブランドなどを参照します。
        /// </summary>
        public static string M_PROMPT {
            get {
                return ResourceManager.GetString("M_PROMPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   読む に類似したブランドなどを参照します。
        /// </summary>
        public static string M_READ {
            get {
                return ResourceManager.GetString("M_READ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再配置 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_ReOrg {
            get {
                return ResourceManager.GetString("M_ReOrg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サイズ変更 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Resize {
            get {
                return ResourceManager.GetString("M_Resize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   保存 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Save {
            get {
                return ResourceManager.GetString("M_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   名前を付けて保存 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_SaveAs {
            get {
                return ResourceManager.GetString("M_SaveAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   全画面"スクショ" に類似したブランドなどを参照します。
        /// </summary>
        public static string M_ScShot {
            get {
                return ResourceManager.GetString("M_ScShot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン情報 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Version {
            get {
                return ResourceManager.GetString("M_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   拡大 に類似したブランドなどを参照します。
        /// </summary>
        public static string M_Zoom {
            get {
                return ResourceManager.GetString("M_Zoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サイズ に類似したブランドなどを参照します。
        /// </summary>
        public static string T_Size {
            get {
                return ResourceManager.GetString("T_Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OpenAI の API Key を入力してください に類似したブランドなどを参照します。
        /// </summary>
        public static string W_APIKey {
            get {
                return ResourceManager.GetString("W_APIKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Claude の API Key を入力してください に類似したブランドなどを参照します。
        /// </summary>
        public static string W_ClaudiaKey {
            get {
                return ResourceManager.GetString("W_ClaudiaKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GPT の応答待ちです に類似したブランドなどを参照します。
        /// </summary>
        public static string W_WaitGPT {
            get {
                return ResourceManager.GetString("W_WaitGPT", resourceCulture);
            }
        }
    }
}
