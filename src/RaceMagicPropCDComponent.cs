/*
 * Shows a magic prop's cooldown as an icon with a radial fill that pops in and out by scaling.
 * SetVisible resets the timer and enables the component so Update runs the animation. Update
 * scales the transform along _curve over _fadeDuration seconds, then disables itself and, after a
 * fade out, deactivates the GameObject. UpdateIcon and UpdateCD are independent of the animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//魔法道具CD
public class RaceMagicPropCDComponent : MonoBehaviour
{
    [SerializeField] private Image _imgCd;
    [SerializeField] private Image _imgIcon;
    [SerializeField] private AnimationCurve _curve;
    [SerializeField] private float _fadeDuration = 0.5f;
    [SerializeField] private Transform _transform;

    private float _time;
    private bool _isFadeIn;

    /// <summary>
    /// Starts hidden at zero scale, so the first fade in grows from nothing.
    /// </summary>
    void Awake()
    {
        _transform.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A fade out leaves the object active until Update finishes. Resetting _time restarts any fade
    /// in progress, so a fade out begun midway through a fade in starts from the curve's value at
    /// 1.
    /// </summary>
    public void SetVisible(bool value)
    {
        if (value)
        {
            _time = 0;
            _isFadeIn = true;
            enabled = true;
            gameObject.SetActive(true);
        }
        else
        {
            _time = 0;
            _isFadeIn = false;
            enabled = true;
        }
    }

    /// <summary>
    /// The timer is checked before it advances. With a 0.5 s duration and 0.2 s frames, the frames
    /// see 0, 0.2 and 0.4 (curve inputs 0, 0.4 and 0.8), and the 0.6 frame only stops the
    /// component.
    /// </summary>
    void Update()
    {
        if (_time > _fadeDuration)
        {
            enabled = false;
            if (!_isFadeIn)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (_isFadeIn)
            {
                _transform.localScale = Vector3.one * _curve.Evaluate(_time / _fadeDuration);
            }
            else
            {
                _transform.localScale = Vector3.one * _curve.Evaluate(1 - (_time / _fadeDuration));
            }
        }

        _time += TimeManager.deltaTime;
    }

    /// <summary>
    /// Types not listed keep the current sprite. Both super nitro types share one sprite.
    /// </summary>
    public void UpdateIcon(RaceMagicBox.Type type)
    {
        switch (type)
        {
            case RaceMagicBox.Type.Magnet:
                _imgIcon.sprite = SpriteHelper.LoadSprite("endless", "magnet");
                break;
            case RaceMagicBox.Type.Invincible:
                _imgIcon.sprite = SpriteHelper.LoadSprite("endless", "invincible");
                break;
            case RaceMagicBox.Type.MaxSpeed:
                _imgIcon.sprite = SpriteHelper.LoadSprite("endless", "modify_max_speed");
                break;
            case RaceMagicBox.Type.SuperNitroGroup:
                _imgIcon.sprite = SpriteHelper.LoadSprite("endless", "super_nitro");
                break;
            case RaceMagicBox.Type.SuperNitroNormal:
                _imgIcon.sprite = SpriteHelper.LoadSprite("endless", "super_nitro");
                break;
        }
    }

    /// <summary>
    /// Sets the Image fill amount, which Unity clamps to 0..1.
    /// </summary>
    public void UpdateCD(float value)
    {
        _imgCd.fillAmount = value;
    }
}
