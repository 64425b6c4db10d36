using Branevia.HorizonChase.UINavigation.UIEvent;
using Branevia.HorizonChase.UINavigation.Context;
using Branevia.HorizonChase.UINavigation.Event;

namespace Branevia.HorizonChase.UINavigation.UIAction
{
    public class UINavAndroidCheckerAction : UINavAction
    {
        protected override void DoExecute( UINavContext p_currentContext )
        {
            // Sets m_consumeEvent to false and does nothing else.
            m_consumeEvent = false;
        }
    }
}
