using UnityEngine;

/// <summary>
/// To handle firstpackage car component
/// </summary>
public class FirstPackageCarComponent : MonoBehaviour 
{
    protected FirstPackageView m_view;

    public virtual void Init(FirstPackageView view)
    {
        m_view = view;
    }

    /// <summary>
    /// Does nothing here; subclasses give the buy behaviour.
    /// </summary>
    public virtual void OnBuy(bool isForce)
    {
    }
}
