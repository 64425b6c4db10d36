/*
 * Holds one UINavAction slot per navigation command in serializable public fields; controls fill
 * slots at runtime, as the toggle and trigger controls set ConfirmAction in Awake.
 */
namespace Branevia.HorizonChase.UINavigation.Helper
{
    using UnityEngine;

    using UIAction;

    [System.Serializable]
    public class UINavActionGroup
    {
        public UINavAction ConfirmAction;
        public UINavAction CancelAction;
        public UINavAction OptionAction;
        public UINavAction ExtraAction;
        public UINavAction UpAction;
        public UINavAction DownAction;
        public UINavAction LeftAction;
        public UINavAction RightAction;
        public UINavAction StartAction;
        public UINavAction LeftBumperAction;
        public UINavAction RightBumperAction;
    }
}
