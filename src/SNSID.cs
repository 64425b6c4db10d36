/// <summary>
/// Lists social network identifiers: None, or WeChat.
/// </summary>
public enum SNSID
{
    None,
    WeChat
}
