/*
 * Shows a debug label for one enemy car. On Start it finds the enclosing EnemyCarTrackView, takes
 * its car, stores values that do not change, and picks the attributes whose bits are set in the
 * global mask. Each Update refreshes the changing values and rebuilds the TextMesh text. The
 * dictionary holds the latest value of every attribute, while the list decides which attributes
 * are printed. SetEnemyCar provides the car that UpdateAttributes reads, so it has to run before
 * the first Update.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class EnemyDebugInfo : MonoBehaviour
{
    /// <summary>
    /// Each member is a separate bit so that members can be combined into one mask; e.g.
    /// CurrentSpeed | IsTurning is 1 | 32 = 33.
    /// </summary>
    [FlagsAttribute]
    public enum DebugAttribute
    {
        CurrentSpeed   = 1 << 0,
        MaxSpeed       = 1 << 1,
        NormalizedSpeed= 1 << 2,
        HoverFactor    = 1 << 3,
        DriverState    = 1 << 4,
        IsTurning      = 1 << 5,
        CurrentOffset  = 1 << 6,
        DesiredOffset  = 1 << 7,
    }

    /// <summary>
    /// MaxSpeed and HoverFactor are written once in SetEnemyCar. The other six are rewritten on
    /// every frame, so all eight keys exist before any lookup.
    /// </summary>
    private Dictionary<DebugAttribute, object> m_attributes;
    /// <summary>
    /// Filled once in Start and read every frame to choose the lines of the label.
    /// </summary>
    private List<DebugAttribute> m_activeAttributes;
    private TextMesh m_textMesh;
    private EnemyCar m_enemyCar;
    private int Id { get; set; }
    private string GroupName { get; set; }

    public bool DebugTurns;

    private void Start()
    {
        m_textMesh = GetComponent<TextMesh>();
        m_attributes = new Dictionary<DebugAttribute, object>();
        m_activeAttributes = new List<DebugAttribute>();
        EnemyCarTrackView enemyCarView = GetComponentInParent<EnemyCarTrackView>();
        if (enemyCarView == null)
        {
            HDebug.LogError("EnemyDebugInfo must be placed within an EnemyCarTrackView");
            Destroy(gameObject);
            return;
        }

        SetEnemyCar(enemyCarView.Controller as EnemyCar);

        // Keeps each enum value whose bit is set in the global mask. Enum.GetValues returns the
        // values sorted by numeric value, so the lines print in bit order.
        Array allValues = Enum.GetValues(typeof(DebugAttribute));
        foreach (object attribute in allValues)
        {
            DebugAttribute enumAttrb = (DebugAttribute)attribute;
            if ((RRApplication.Instance.EnemyCars.DebugAttributes & enumAttrb) != 0)
            {
                m_activeAttributes.Add(enumAttrb);
            }
        }
    }

    private void Update()
    {
        UpdateAttributes();

        // Create a string with all our DEBUG attributes.
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("<b><i>{0}:{1}</i></b>", GroupName, Id);
        for (int i = 0; i < m_activeAttributes.Count; ++i)
        {
            DebugAttribute enumAttrb = m_activeAttributes[i];
            // Indexes the dictionary directly; this works because SetEnemyCar and UpdateAttributes
            // together fill every attribute.
            builder.AppendFormat("\n<b>{0}:</b> {1}", enumAttrb, m_attributes[enumAttrb]);
        }

        m_textMesh.text = builder.ToString();
    }

    private void SetEnemyCar(EnemyCar p_car)
    {
        m_enemyCar = p_car;
        GroupName = p_car.PropertyManager.BaseCarData.GroupName;
        Id = p_car.PropertyManager.BaseCarData.CarId;
        m_attributes[DebugAttribute.MaxSpeed] = m_enemyCar.MaxSpeedKPH;
        m_attributes[DebugAttribute.HoverFactor] = m_enemyCar.DriverData.FactorWhenHovering;
        Image image = GetComponentInChildren<UnityEngine.UI.Image>();
        Color c = p_car.PropertyManager.BaseCarData.GroupColor;
        // Tints the background image with the group colour at 65% opacity.
        c.a = 0.65f;
        image.color = c;
        // An empty group name is shown as UnnamedGroup in the header line.
        if (GroupName.Equals(string.Empty))
        {
            GroupName = "UnnamedGroup";
        }
        UpdateAttributes();
    }

    private void UpdateAttributes()
    {
        m_attributes[DebugAttribute.CurrentSpeed] = m_enemyCar.CurrentSpeedKPH;
        m_attributes[DebugAttribute.NormalizedSpeed] = m_enemyCar.NormalizedSpeed;
        m_attributes[DebugAttribute.DriverState] = m_enemyCar.EnemyView.Driver.CurrentState;
        m_attributes[DebugAttribute.IsTurning] = m_enemyCar.IsTurning;
        m_attributes[DebugAttribute.CurrentOffset] = m_enemyCar.LateralOffset;
        m_attributes[DebugAttribute.DesiredOffset] = m_enemyCar.DesiredOffset;
    }
}
