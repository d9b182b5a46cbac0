using Unity.Collections;

// Text kept in a NetworkVariable, such as a hwid
public struct NetworkString
{
    private FixedString64Bytes info;

    public override string ToString()
    {
        return info.ToString();
    }

    public static implicit operator string(NetworkString s) => s.ToString();
    public static implicit operator NetworkString(string s) => new NetworkString() { info = new FixedString64Bytes(s) };
}
