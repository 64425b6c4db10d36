/*
 * Draws a one-row debug GUI each frame: a 200-pixel text field for a car id and a button that
 * grants that car, then commits the profile.
 */
using UnityEngine;

public class HOpreatorTools : MonoBehaviour
{
    private string _carId = string.Empty;
    private GUILayoutOption _layout = GUILayout.Width(200);


    private void OnGUI()
    {
        GUILayout.BeginHorizontal();

        this._carId = GUILayout.TextField(this._carId, this._layout);

        if (GUILayout.Button("Give Car"))
        {
            PlayerItemValidator.GiveCar(_carId, true);
            UserProfilePersistence.Instance.CommitProfile(true);
        }

        GUILayout.EndHorizontal();
    }

}
