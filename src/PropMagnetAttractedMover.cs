/*
 * Flies a prop to the player car while the car's magnet buff is active, and only in endless races.
 * Each PropAutoMover activation resets the phase to Check. Update then waits until the magnet is
 * active and the prop is in its scope. It switches off the auto mover and moves the prop along an
 * arc to the car over _duraction seconds. In Finish it hands control back to the mover.
 */
using UnityEngine;

public class PropMagnetAttractedMover : MonoBehaviour {
    public enum Phase 
    {
        Check,
        Move,
        Finish,
    }

    #region Private
    
    private MagnetBuff _magnet;
    private Phase _phase;
    private Transform _transform;
    private Transform _playerCarTransform;
    private PropAutoMover _mover;

    #endregion
    #region Inspector
    [SerializeField]
    float _duraction = 1f;
    [SerializeField]
    float _directionFactor = 5f;
    [SerializeField]
    float _rotateFactor = 5f;
    [SerializeField]
    Transform _rotateAnchor;
    [SerializeField]
    GameObject[] _disableWhenAttracted;
    #endregion

    #region Runtime
    
    Vector3 _homePosition;
    Vector3 _randomDirection;
    float _time;
    float _rotateSpeed;

    #endregion
	// Use this for initialization
	void Awake () 
    {
        _mover = GetComponent<PropAutoMover>();
        _magnet = RRApplication.Instance.Game.PlayerCar.View.MagnetBuff;
        _playerCarTransform = RRApplication.Instance.Game.PlayerCar.View.CarTransform;
        _transform = transform;
        _mover.OnPropActivate += _HandlePropActivation;

        // Outside endless races the component is disabled, so Update never runs there, though the
        // activation handler stays subscribed.
        enabled = StaticData.RaceType == RaceType.Endless;
	}

    /// <summary>
    /// Runs on each prop activation and ignores the flag; it re-arms attraction and reshows objects
    /// hidden during the previous flight.
    /// </summary>
    void _HandlePropActivation(bool obj)
    {
        _phase = Phase.Check;
        _time = 0;
        for (int i = 0; i < _disableWhenAttracted.Length; i++)
        {
            if (_disableWhenAttracted[i] != null)
            {
                _disableWhenAttracted[i].SetActive(true);
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
        switch (_phase)
        {
            case Phase.Check:
                if (_magnet.isActive && _magnet.IsInMagnetScope(_transform))
                {
                    _phase = Phase.Move;
                    _mover.enabled = false;
                    _homePosition = _transform.position;

                    // The arc bulges away from the car: a prop left of the car leans left, one on
                    // the right leans right, and both get y between 0.5 and 1.
                    if (_homePosition.x < _playerCarTransform.position.x)
                    {
                        _randomDirection = new Vector3(Random.Range(-1f, 0f), Random.Range(0.5f, 1f), 0f);
                    }
                    else
                    {
                        _randomDirection = new Vector3(Random.Range(0f, 1f), Random.Range(0.5f, 1f), 0f);
                    }

                    // Vector3.Angle is unsigned, so the sign comes from x; direction (-0.5, 0.5,
                    // 0) gives 45, flipped to -45.
                    var angle = Vector3.Angle(Vector3.up, _randomDirection);
                    if (_randomDirection.x < 0)
                    {
                        angle = -angle;
                    }
                    _rotateAnchor.Rotate(Vector3.back, angle, Space.Self);
                    _rotateSpeed = _rotateFactor * Random.Range(180f, 360f);

                    for (int i = 0; i < _disableWhenAttracted.Length; i++)
                    {
                        if (_disableWhenAttracted[i] != null)
                        {
                            _disableWhenAttracted[i].SetActive(false);
                        }
                    }
                }
                break;
            case Phase.Move:
                _Move();
                break;
            case Phase.Finish:
                break;
            default:
                break;
        }
	}
    void _Move()
    {
        _time += TimeManager.deltaTime;
        if (_time <= _duraction )
        {
            // Linear blend from the start to the car's current position plus a bulge scaled by
            // sin(pi*t/duration), zero at both ends; with duration 1 and t 0.5 the prop is
            // halfway, offset by 5 times _randomDirection.
            var position = Vector3.Lerp(_homePosition, _playerCarTransform.position, _time / _duraction) + _randomDirection * Mathf.Lerp(0f, _directionFactor, Mathf.Sin(_time * Mathf.PI / _duraction));
            _rotateAnchor.Rotate(Vector3.left, _rotateSpeed * TimeManager.deltaTime, Space.Self);
            _transform.position = position;
        }
        else
        {
            // After the duration the anchor rotation resets and the mover resumes; Finish stays
            // idle until the next activation sets Check.
            _rotateAnchor.localRotation = Quaternion.identity ;
            _phase = Phase.Finish;
            _mover.enabled = true;
        }
    }
}
