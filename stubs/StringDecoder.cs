// Stand-in for the program's string decoder: the program hides its own strings, and they stay hidden.
// GetString returns an opaque token made from the id (the id in base 36), never the hidden text.
public static class StringDecoder
{
    public static string GetString(int id)
    {
        const string digits = "0123456789abcdefghijklmnopqrstuvwxyz";
        var token = string.Empty;
        var value = (uint)id;
        do
        {
            token = digits[(int)(value % 36)] + token;
            value /= 36;
        }
        while (value > 0);
        return token;
    }
}
