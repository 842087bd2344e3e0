/// <summary>
/// Texts the dialogs show, by message number.
/// </summary>
internal static partial class Common
{
    public static string LANGUAGE_HANDLER(string id)
    {
        switch (id)
        {
            case "00026":
                return "Another web input channel already uses this name.";
            default:
                return id;
        }
    }
}
