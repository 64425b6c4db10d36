/*
 * Executing this navigation action only sets the inherited m_consumeEvent flag to false.
 */
using Branevia.HorizonChase.UINavigation.Context;

namespace Branevia.HorizonChase.UINavigation.UIAction
{
    public class UINavAndroidCheckerAction : UINavAction
    {
        protected override void DoExecute( UINavContext p_currentContext )
        {
            m_consumeEvent = false;
        }
    }
}
