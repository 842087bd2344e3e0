/// <summary>
/// The code's hidden string table. The texts are not decoded here: each id stands for a stable
/// placeholder made from the id.
/// </summary>
internal static class StringTable
{
    public static string Get(int id) => "S" + id;

    public static string GetString(int id) => "S" + id;

    public static string ie(int id) => "S" + id;
}
