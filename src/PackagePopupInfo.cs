using System;

/// <summary>
/// A gift-package popup as the server sends it, and the record of its showings kept in the
/// profile. PopupPlace holds a PackagePopupPlace, PopupType 1 (popup) or 2 (button).
/// </summary>
[Serializable]
public class PackagePopupInfo
{
    public string GiftType;
    public string GiftBagIcon;
    public int PopupPlace;
    public int PopupType;
    public int PopupOrder;
    public int PopupNum;
    public long lastOpenTime;
}
