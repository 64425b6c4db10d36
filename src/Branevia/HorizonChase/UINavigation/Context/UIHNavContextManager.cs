/*
 * Keeps an ordered stack of the dynamic navigation contexts, so that one screen can open several
 * pop-up panels and focus returns correctly when each one closes. When a context is pushed, the
 * context that is active at that moment is recorded with it. The new context is then registered
 * with UINavContextManager and made active. Popping hands focus back to the recorded context, but
 * only if the popped context is the newest entry and still has focus. Popping an older entry
 * instead splices it out of the chain. UINavContext decides through IsDynamicNavContext whether to
 * use this stack, and calls it from OnEnable and OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.HorizonChase.UINavigation.Context
{
    /// <summary>
    /// 动态导航上下文列表，主要用作支持一对多的跳转管理
    /// </summary>
    public class UIHNavContextManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake and never cleared here, so it can be null before
        /// any instance has woken.
        /// </summary>
        private static UIHNavContextManager _instance;

        /// <summary>
        /// Ordered oldest to newest; the last entry is the context that was most recently pushed.
        /// </summary>
        private List<UIHNavContext> _contexts = new List<UIHNavContext>();

        public static UIHNavContextManager instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            // A later duplicate removes only this component with Destroy(this); its GameObject and
            // any other components on it stay alive.
            if (_instance != null)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        /// <summary>
        /// 添加动态导航上下文
        /// </summary>
        /// <param name="context">动态导航上下文</param>
        public void PushNavContext(UINavContext context)
        {
            // The previous context is captured before the change below, so it is the context that
            // had focus just before this push.
            var hNavContext = new UIHNavContext()
            {
                context = context,
                previousContext = UINavContextManager.Instance.ActiveContext
            };
            _contexts.Add(hNavContext);
            // The context is registered with the global manager first and then activated by its
            // Id.
            UINavContextManager.Instance.AddNavContext(context);
            UINavContextManager.Instance.ChangeContext(context.Id);
        }

        /// <summary>
        /// 移除动态导航上下文
        /// </summary>
        /// <param name="context">动态导航上下文</param>
        public void PopNavContext(UINavContext context)
        {
            if (_contexts.Count > 0)
            {
                // Entries are matched by reference; if the context was never pushed, index is -1
                // and the call does nothing.
                int index = _contexts.FindIndex(it => { return it.context == context; });
                if (index >= 0)
                {
                    var hNavContext = _contexts[index];
                    //如果是当前活动，直接移除
                    if (index == _contexts.Count - 1)
                    {
                        //返回设定好的导航上下文（前提：设定的导航上下文是焦点上下文）
                        if (UINavContextManager.Instance != null)
                        {
                            //如果上一个上下文不为空
                            if (hNavContext.previousContext != null
                                && hNavContext.context == UINavContextManager.Instance.ActiveContext)
                            {
                                // Focus is handed back only when the popped context still holds
                                // focus, so a context that already gave up focus does not pull it
                                // back.
                                UINavContextManager.Instance.ChangeContext(hNavContext.previousContext.Id, 0);
                            }
                            UINavContextManager.Instance.RemoveNavContext(hNavContext.context);
                        }
                    }
                    else
                    {//非活动直接绕过
                        // Splices the chain. With X active, pushing A gives [A(prev X)] and
                        // pushing B gives [A(prev X), B(prev A)]. Popping A sets B.prev to X, so
                        // popping B later returns to X rather than to the removed A.
                        _contexts[index + 1].previousContext = _contexts[index].previousContext;
                        if(UINavContextManager.Instance != null)
                            UINavContextManager.Instance.RemoveNavContext(hNavContext.context);
                    }
                    // The entry leaves the list in both branches, even when
                    // UINavContextManager.Instance is null and the global removal was skipped.
                    _contexts.Remove(hNavContext);
                }
            }
        }

        //遍历所有为动态导航上下文id
        public bool IsDynamicNavContext(UINavContextId id)
        {
            // A fixed whitelist of ids; any id not listed falls through to false and is handled as
            // an ordinary, non-stacked context.
            switch (id)
            {
                case UINavContextId.AddStrength:
                case UINavContextId.ItemRewards:
                case UINavContextId.Mail:
                case UINavContextId.RaceShop:
                case UINavContextId.ShopCommodity:
                case UINavContextId.PKDialog:
                case UINavContextId.UrgentCommodity:
                case UINavContextId.RallyTrackSelect:
                case UINavContextId.RallySelect:
                case UINavContextId.RallyRankWeek:
                case UINavContextId.RallyRankScore:
                case UINavContextId.InGameBuyFuel:
                case UINavContextId.PhoneRecord:
                case UINavContextId.RallyAwardDetailPanel:
                case UINavContextId.HelpPanel:
                case UINavContextId.AwardsDetailPanel:
                case UINavContextId.UserInfoPanel:
                case UINavContextId.NewsPanel:
                case UINavContextId.DayGiftPanel:
                case UINavContextId.ConfirmationPanel:
                case UINavContextId.ShareSelectPanel:
                case UINavContextId.ActivityPanel:
                case UINavContextId.PKRoom:
                case UINavContextId.ArenaSelectPanel:
                case UINavContextId.TutorialView:
                case UINavContextId.BuyTreasureHuntPoint:
                case UINavContextId.ArenaWeekRankPanel:
                case UINavContextId.ArenaResultPanel:
                case UINavContextId.ShareGetCarView:
                case UINavContextId.ShareSelectCarView:
                case UINavContextId.FirstPackagePanel:
                case UINavContextId.TrailCarPanel:
                case UINavContextId.PveDayRankPanel:
                case UINavContextId.DayPackagePanel:
                case UINavContextId.FeedbackPanel:
                case UINavContextId.TaskPanel:
                case UINavContextId.TaskPopPanel:
                case UINavContextId.VipPanel:
                case UINavContextId.SubscriptionPanel:
                case UINavContextId.CoinPackagePanel:
                case UINavContextId.DiamondPackagePanel:
                case UINavContextId.VipPopupPanel:
                case UINavContextId.MonthCardPopupPanel:
                case UINavContextId.InGameRelivePackagePanel:
                case UINavContextId.Relive_Package_Panel:
                case UINavContextId.ConfirmPanel:
                case UINavContextId.QuitGamePanel:
                case UINavContextId.MemberPanel:
                case UINavContextId.PlatinumMemberPanel:
                case UINavContextId.DiamondMemberPanel:
                case UINavContextId.UnlockCupPanel:
                case UINavContextId.DayGiftVipAwardPanel:
                case UINavContextId.IOSRandomGift:
                case UINavContextId.UserLayerPackagePanel:
                case UINavContextId.LadderPanel:
                case UINavContextId.LadderShopPanel:
                case UINavContextId.ThirdPayPackagePanel:
                case UINavContextId.ConfirmBuyLadderShopPanel:
                case UINavContextId.EndlessPanel:
                    return true;
                default:
                    break;
            }
            return false;
        }
    }

    /// <summary>
    /// 动态导航上下文类
    /// </summary>
    class UIHNavContext
    {
        //动态导航上下文
        public UINavContext context;
        //前一个上下文
        public UINavContext previousContext;
    }
}
