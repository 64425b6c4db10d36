/*
 * Describes one shop commodity loaded from configuration: its price, pay type, granted item and
 * amount, platform and icons. Name and Description choose their text by language. When
 * LanguageHelper reports traditional script they return the _TD fields; otherwise they return the
 * values stored through their setters.
 */
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// 道具的配置模型
/// </summary>
public class CommodityConfig
{
    public int				CommodityID;		//道具Id
    public int				Type;				//类型1.金币，2钻石
    public string			Name_TD;			//名称繁体
    public string			Description_TD;		//描述繁体
    public int				Paytype;			//支付方式,1.金币2钻石3金钱
    public double			Price;				//价格(涨之前)
    public int				Place;				//位置
    public int				ItemID;
    public int				Amount;
    public int				Platform;			//平台1安卓2ios3.all
    public string 			Icon;

    public string 			Icon_IOS;

    private string m_name;
    /// <summary>
    /// Setting Name never changes Name_TD, so under traditional script the getter does not return a
    /// value assigned here.
    /// </summary>
    public string Name
    {
        get
        {
            if(LanguageHelper.IsTraditional())
            {
                return Name_TD;
            }
            else
            {
                return m_name;
            }
        }
        set { m_name = value; }
    }

    private string m_description;
    public string Description
    {
        get
        {
            if(LanguageHelper.IsTraditional())
            {
                return Description_TD;
            }
            else
            {
                return m_description;
            }
        }
        set { m_description = value; }
    }

}
