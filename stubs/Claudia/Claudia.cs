// Replacement for the Claudia package, which no package registry here serves.
// It holds only the members that MainWindow.Claudia3 calls and hands every request on to the
// official Anthropic SDK (NuGet package "Anthropic"); the key comes from ANTHROPIC_API_KEY.
namespace Claudia;

using System.Text;
using Sdk = global::Anthropic.Models.Messages;

/// <summary>Claude の API クライアント(キーは環境変数 ANTHROPIC_API_KEY)</summary>
public class Anthropic
{
    public Messages Messages { get; } = new Messages(new global::Anthropic.AnthropicClient());
}

/// <summary>Messages API</summary>
public class Messages
{
    private readonly global::Anthropic.AnthropicClient _client;

    internal Messages(global::Anthropic.AnthropicClient client) => _client = client;

    /// <summary>要求を送り、応答のテキストブロックを返す</summary>
    public async Task<MessageResponse> CreateAsync(MessageRequest request, CancellationToken cancellationToken = default)
    {
        var parameters = new Sdk.MessageCreateParams
        {
            Model = request.Model,
            MaxTokens = request.MaxTokens,
            Messages = request.Messages.Select(m =>
            {
                List<Sdk.ContentBlockParam> blocks = m.Content.Where(c => c.Type == "text")
                    .Select(c => (Sdk.ContentBlockParam)new Sdk.TextBlockParam(c.Text)).ToList();
                return m.Role == "assistant"
                    ? (Sdk.MessageParam)new Sdk.AssistantMessageParam(blocks)
                    : new Sdk.UserMessageParam(blocks);
            }).ToList(),
        };
        var message = await _client.Messages.Create(parameters, cancellationToken);
        var texts = new StringBuilder();
        foreach (var block in message.Content)
        {
            if (block.TryPickText(out var text)) texts.Append(text.Text);
        }
        return new MessageResponse(texts.ToString());
    }
}

/// <summary>送信する要求</summary>
public class MessageRequest
{
    public string Model { get; set; } = string.Empty;
    public int MaxTokens { get; set; }
    public Message[] Messages { get; set; } = [];
}

/// <summary>1件のメッセージ</summary>
public class Message
{
    public string Role { get; set; } = "user";
    public Contents Content { get; set; } = [];
}

/// <summary>メッセージの内容</summary>
public class Contents : List<Content>
{
}

/// <summary>内容の1ブロック</summary>
public class Content
{
    public string Type { get; set; } = "text";
    public string Text { get; set; } = string.Empty;
}

/// <summary>応答(ToString() は応答のテキスト)</summary>
public class MessageResponse(string text)
{
    public override string ToString() => text;
}
