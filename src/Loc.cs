using System.Collections.Generic;
using TelegramNetIO;

/// <summary>
/// The chunked telegram page's texts: its module name and URL, the content type, the XML stream's
/// header lines and the log texts.
/// </summary>
internal sealed class Loc
{
    public static readonly Loc Instance = new Loc();

    private readonly Dictionary<string, string> texts = new Dictionary<string, string>
    {
        ["HTTP_TELEGRAMCHUNKED_OUT_PAGE"] = "telegramchunked",
        ["HTTP_TELEGRAMCHUNKED_OUT_URL"] = "/telegramchunked",
        ["UMLAUTS_TEXT_RESPONSE"] = HttpXmlTelegramPage.RESPONSE_CONTENT_TYPE_UTF8,
        ["XML_SERIALIZED_TELEGRAM_HEADER_XML_STANDARD"] = "<telegrams>",
        ["XML_SERIALIZED_TELEGRAM_HEADER_XML_TAG_VERSION_100"] = "<telegrams version=\"100\">",
        ["XML_SERIALIZED_TELEGRAM_HEADER_END"] = "\n",
        ["HTTP_TELEGRAMCHUNKED_LOG_SEND"] = "Chunked telegram page: stored telegrams sent to ",
        ["HTTP_TELEGRAMCHUNKED_LOG_SEND_SUCCESS_GENERAL_LOG"] = "Chunked telegram page: telegram sent to ",
        ["HTTP_TELEGRAMCHUNKED_LOG_IP"] = " at ",
        ["HTTP_TELEGRAMCHUNKED_LOG_SEND_SUCCESS_GENERAL_LOG_END"] = ".",
    };

    public string LOCALIZE(string key)
    {
        return texts[key];
    }

    public string TXT(string key)
    {
        return texts[key];
    }
}
