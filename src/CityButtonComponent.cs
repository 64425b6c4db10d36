using System;
using Branevia.HorizonChase.UINavigation.Helper;
using Branevia.HorizonChase.UINavigation.UIAction;
using com.branevia.retroracers.model.item.game.city;
using UnityEngine;

/// <summary>
/// One city button of a cup page on the world map; the map sorts the buttons by CityNumber and
/// pairs them with the cup's cities in that order.
/// </summary>
public class CityButtonComponent : MonoBehaviour
{
    [SerializeField]
    private int m_cityNumber;

    [SerializeField]
    private UINavActionGroup m_actionGroupOverride = new UINavActionGroup();

    public int CityNumber
    {
        get { return m_cityNumber; }
    }

    public UINavActionGroup ActionGroupOverride
    {
        get { return m_actionGroupOverride; }
    }

    /// <summary>
    /// The control of the button state that SetCity showed (locked, unlocked, bonus).
    /// </summary>
    public UINavControl ActiveControl
    {
        get { throw new NotImplementedException(); }
    }

    public void SetCity(City p_city)
    {
        throw new NotImplementedException();
    }

    public void ShowBuyCarWord()
    {
        throw new NotImplementedException();
    }
}
