using System;
using UnityEngine;

/// <summary>   A h delegate reference. </summary>
public class HDelegateReference
{
    /// <summary>
    /// Runs a callback only while its owning MonoBehaviour is still alive; otherwise Call only
    /// closes or checks the loading mask.
    /// </summary>
    private Delegate _listener;
    private MonoBehaviour _owner;
    private bool _shouldHideMask;

    /// <summary>   Initializes a new instance of the HDelegateReference class. </summary>
    ///
    /// <param name="listener">         The listener. </param>
    /// <param name="owner">            The owner, or null to use the listener's target. </param>
    /// <param name="shouldHideMask">	Whether to hide the loading mask when the callback is invalid. </param>
    public HDelegateReference(Delegate listener, MonoBehaviour owner, bool shouldHideMask)
    {
        // With no owner given, the listener's target becomes the owner. A static method, or a
        // target that is not a MonoBehaviour, leaves the owner null, so Call never invokes it.
        _owner = owner == null ? listener.Target as MonoBehaviour : owner;
        _listener = listener;
        _shouldHideMask = shouldHideMask;
    }

    /// <summary>   Calls the given data. </summary>
    ///
    /// <param name="data"> A variable-length parameters list containing data. </param>
    public void Call(params object[] data)
    {
        // Unity's overloaded equality makes a destroyed owner compare equal to null, and that is
        // what skips callbacks of destroyed objects.
        if (_listener != null && _owner != null)
        {
            // The arguments must match the delegate's parameters in count and type, or
            // DynamicInvoke throws.
            _listener.DynamicInvoke(data);
        }
        else
        {
            // With the flag set, a skipped callback still closes the loading mask; without it, a
            // mask that is still shown is only logged.
            if (_shouldHideMask)
            {
                // 关闭无效的回调
                HUIManager.Instance.ShowLoadingMask(false, true);
            }
            else
            {
                if (HUIManager.Instance.IsLoadingMaskShown)
                {
                    HDebug.LogError("Why LoadingMask is Shown.");
                }
            }
        }
    }

    /// <summary>   Builds. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="listener">         The listener. </param>
    /// <param name="owner">            (Optional) the owner. </param>
    /// <param name="shouldHideMask">	(Optional) configuration of the mask. </param>
    ///
    /// <returns>   A HDelegateReference. </returns>
    public static HDelegateReference Build<T>(T listener, MonoBehaviour owner = null, bool shouldHideMask = false)
    {
        // T must be a delegate type. Otherwise the listener becomes null, and with no owner the
        // constructor reads Target from null and throws.
        return new HDelegateReference(listener as Delegate, owner, shouldHideMask);
    }

    /// <summary>   Builds. </summary>
    ///
    /// <param name="listener">         The listener. </param>
    /// <param name="owner">            (Optional) the owner. </param>
    /// <param name="shouldHideMask">	(Optional) configuration of the mask. </param>
    ///
    /// <returns>   A HDelegateReference. </returns>
    public static HDelegateReference Build(Action listener, MonoBehaviour owner = null, bool shouldHideMask = false)
    {
        return new HDelegateReference(listener, owner, shouldHideMask);
    }

    /// <summary>   Builds. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="listener">         The listener. </param>
    /// <param name="owner">            (Optional) the owner. </param>
    /// <param name="shouldHideMask">	(Optional) configuration of the mask. </param>
    ///
    /// <returns>   A HDelegateReference. </returns>
    public static HDelegateReference Build<T>(Action<T> listener, MonoBehaviour owner = null, bool shouldHideMask = false)
    {
        return new HDelegateReference(listener, owner, shouldHideMask);
    }

    /// <summary>   Builds. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <typeparam name="U">    Type of the u parameter.</typeparam>
    /// <param name="listener">         The listener. </param>
    /// <param name="owner">            (Optional) the owner. </param>
    /// <param name="shouldHideMask">	(Optional) configuration of the mask. </param>
    ///
    /// <returns>   A HDelegateReference. </returns>
    public static HDelegateReference Build<T, U>(Action<T, U> listener, MonoBehaviour owner = null, bool shouldHideMask = false)
    {
        return new HDelegateReference(listener, owner, shouldHideMask);
    }

    /// <summary>   Builds. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <typeparam name="U">    Type of the u parameter.</typeparam>
    /// <typeparam name="V">    Type of the v parameter.</typeparam>
    /// <param name="listener">         The listener. </param>
    /// <param name="owner">            (Optional) the owner. </param>
    /// <param name="shouldHideMask">	(Optional) configuration of the mask. </param>
    ///
    /// <returns>   A HDelegateReference. </returns>
    public static HDelegateReference Build<T, U, V>(Action<T, U, V> listener, MonoBehaviour owner = null, bool shouldHideMask = false)
    {
        return new HDelegateReference(listener, owner, shouldHideMask);
    }
}
