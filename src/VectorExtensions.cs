using UnityEngine;

public static class VectorExtensions {
    /// <summary> A Vector2 extension method that rotates. </summary>
    /// <param name="_vec"> The @this to act on. </param>
    /// <param name="_angleDeg">  The angle degrees.</param>
    /// <returns> A Vector2. </returns>
    public static Vector2 Rotate(this Vector2 _vec, float _angleDeg) {
        float radian = _angleDeg * Mathf.Deg2Rad;
        float _cos = Mathf.Cos(radian);
        float _sin = Mathf.Sin(radian);
        Vector2 _result = Vector2.zero;
 
        // Positive angles rotate counterclockwise: (1,0) rotated by 90 gives about (0,1), with a
        // tiny float error in x.
        _result.x = _vec.x * _cos - _vec.y * _sin;
        _result.y = _vec.x * _sin + _vec.y * _cos;
        return _result;
    }
}
