/*
 * Declares the contract for objects that react to UI navigation input, one callback per action,
 * and an enum whose members after None match those callbacks one to one.
 */
namespace Branevia.HorizonChase.UINavigation.Helper
{
    public interface INavListener
    {
        void OnNavUp();

        void OnNavDown();

        void OnNavLeft();

        void OnNavRight();

        void OnNavConfirm();

        void OnNavCancel();

        void OnNavOption();

        void OnNavExtra();

        void OnNavStart();

        void OnNavLeftBumper();
        
        void OnNavRightBumper();
    }

    public enum NavActionType
    {
        None,
        Up,
        Down,
        Left,
        Right,
        Confirm,
        Cancel,
        Option,
        Extra,
        Start,
        LeftBumper,
        RightBumper
    }
}
