using System;
using System.Collections.Generic;
using com.branevia.retroracers.model.item.game.race;
using UnityEngine;

/// <summary>
/// Base of the rally race tiles; they are set up by RallyRaceSelectionView, not by a
/// RaceSelectionComponent.
/// </summary>
public abstract class RallyRaceComponent : RaceComponent
{
    protected override RaceComponent.FacebookInformation FacebookInfo
    {
        get { throw new NotImplementedException(); }
    }

    protected override RectTransform RaceButton
    {
        get { throw new NotImplementedException(); }
    }

    public override void Initialize(RaceSelectionComponent p_owner)
    {
        throw new NotImplementedException();
    }

    public override void SetupRace(Race p_race)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Adds one more minimap line under the parent, built as SetupTrackRenderer builds it, without
    /// removing the children already there; returns its object.
    /// </summary>
    protected static GameObject AddTrackRenderer(RectTransform p_trackParent, List<Vector3> p_minimapPoints, Texture p_minimapTexture, float p_minimapRotation, float p_raceLength, float p_finishLinePercentage)
    {
        Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, p_minimapRotation));
        Vector3 botLeft;
        Vector3 topRight;
        RaceComponent.GetMinimapLimits(p_minimapPoints, rotation, out botLeft, out topRight);
        Vector3 extent = topRight - botLeft;
        Vector3 fit = new Vector3(300f / extent.x, 190f / extent.y, 0f);
        float scale = Mathf.Min(fit.x, fit.y);
        float tiling = 5.819E-05f * p_raceLength * scale;
        GameObject gameObject = new GameObject("track_stuffs");
        gameObject.layer = LayerMask.NameToLayer("UI");
        LineRenderer lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.useWorldSpace = false;
        lineRenderer.sortingOrder = 17;
        lineRenderer.SetWidth(0.1f, 0.1f);
        lineRenderer.material = new Material(Shader.Find("Custom/Minimap"));
        lineRenderer.material.mainTexture = p_minimapTexture;
        lineRenderer.material.SetFloat("_Scale", tiling);
        lineRenderer.material.SetFloat("_Offset", p_finishLinePercentage);
        lineRenderer.SetVertexCount(p_minimapPoints.Count);
        Transform transform = gameObject.transform;
        transform.SetParent(p_trackParent, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = rotation;
        transform.localScale = new Vector3(scale, scale, scale);
        for (int i = 0; i < p_minimapPoints.Count; i++)
        {
            lineRenderer.SetPosition(i, p_minimapPoints[i]);
        }
        return gameObject;
    }
}
