/*
 * Shows one of six controller-button icon objects, chosen once in Awake. All six are hidden first,
 * then the one matching ChosenIcon is activated. Nothing else reads ChosenIcon, so changing it
 * after Awake has no visible effect.
 */
using UnityEngine;

public class PS4IconHelper : MonoBehaviour
{
    public PS4Icon ChosenIcon;

    [Space(10.0f)]
    public GameObject CircleGO;
    public GameObject SquareGO;
    public GameObject TriangleGO;
    public GameObject XGO;
    public GameObject R1GO;
    public GameObject R2GO;

    private void Awake()
    {
        // Every icon field must be assigned, or Awake throws before any icon is shown.
        CircleGO.SetActive(false);
        SquareGO.SetActive(false);
        TriangleGO.SetActive(false);
        XGO.SetActive(false);
        R1GO.SetActive(false);
        R2GO.SetActive(false);

        switch(ChosenIcon)
        {
            case PS4Icon.Circle:
                {
                    CircleGO.SetActive(true);
                }
                break;

            case PS4Icon.Square:
                {
                    SquareGO.SetActive(true);
                }
                break;

            case PS4Icon.Triangle:
                {
                    TriangleGO.SetActive(true);
                }
                break;

            case PS4Icon.X:
                {
                    XGO.SetActive(true);
                }
                break;

            case PS4Icon.R1:
                {
                    R1GO.SetActive(true);
                }
                break;

            case PS4Icon.R2:
                {
                    R2GO.SetActive(true);
                }
                break;

            // None, and any value outside the enum, leave all six icons hidden.
            case PS4Icon.None:
            default:
                break;
        }
    }

    public enum PS4Icon
    {
        None,

        Circle,
        Square,
        Triangle,
        X,
        R1,
        R2
    }
}
