/*
 * A navigation action that, when executed, triggers the left arrow on the assigned
 * CarSelectionView and ignores the passed context.
 */
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine;

namespace Branevia.HorizonChase.UINavigation.UIAction
{
    public class UINavCarSelPreviousAction : UINavAction
    {
        [SerializeField]
        private CarSelectionView m_carSelView;

        protected override void DoExecute( UINavContext p_currentContext )
        {
            m_carSelView.TriggerArrowLeft();
        }
    }
}
