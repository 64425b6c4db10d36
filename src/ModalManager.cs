/*
 * Runs one queue of modal pop-ups that survives scene loads. The static AddModal calls build a
 * message and insert it in ascending priority order. Once the system is activated, Update takes
 * the front message, fills the view's texts and click triggers, and plays the background and panel
 * animations. A message with a before-show callback holds the queue until Acknowledge is called. A
 * click hides the panel, and also the background if nothing else is queued. The showing and hiding
 * flags gate both Update and repeated show or hide calls, and when all is idle Update deactivates
 * the view and disables the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class ModalManager : MonoBehaviour
{
    /// <summary>
    /// Lower values sort earlier in the queue, so int.MinValue goes ahead of every other priority,
    /// and -10 goes ahead of -9.
    /// </summary>
    public const int CupUnlockedPriority = int.MinValue;
    public const int GamepadFoundPriority = -10;
    public const int GamepadConnectedPriority = -9;
    public const int NormalPriority = 1;
    public const int TutorialPriority = 2;
    /// <summary>
    /// Clip names looked up in the view's Animation; CreateView puts the background clip on layer 0
    /// and the panel clip on layer 1 so both can play at once.
    /// </summary>
    private const string MODAL_ANIM = "pop_up_in";
    private const string BG_ANIM = "pop_up_bg_in";

    private enum ModalType
    {
        YesNo,
        Ok
    }

    /// <summary>
    /// Immutable message record; the Ok constructor stores its single click callback in OnYes with
    /// OnNo null, so trigger setup reads OnYes for both kinds.
    /// </summary>
    private class ModalMessage
    {
        public int Priority { get; private set; }

        public ModalType Type { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public UnityAction OnBeforeMessage { get; private set; }

        public UnityAction OnYes { get; private set; }

        public UnityAction OnNo { get; private set; }

        public ModalMessage(string p_title, string p_description, UnityAction p_beforeMessage, UnityAction p_onYes, UnityAction p_onNo, int p_priority)
        {
            Priority = p_priority;
            Type = ModalType.YesNo;
            Title = p_title;
            Description = p_description;
            OnBeforeMessage = p_beforeMessage;
            OnYes = p_onYes;
            OnNo = p_onNo;
        }

        public ModalMessage(string p_title, string p_description, UnityAction p_beforeMessage, UnityAction p_onClick, int p_priority)
        {
            Priority = p_priority;
            Type = ModalType.Ok;
            Title = p_title;
            Description = p_description;
            OnBeforeMessage = p_beforeMessage;
            OnYes = p_onClick;
            OnNo = null;
        }
    }

    /// <summary>
    /// Registered instance; every static entry point does nothing while it is null.
    /// </summary>
    private static ModalManager m_instance;

    /// <summary>
    /// Component of the instantiated prefab, created lazily by ActivateModal once a UI canvas
    /// exists.
    /// </summary>
    [FormerlySerializedAs("m_modal")]
    private ModalView m_modalView;

    [SerializeField]
    private GameObject m_modalViewObj;

    private GameObject m_modalInstantiteObj;
    /// <summary>
    /// Kept sorted by ascending Priority; index 0 is always the next message shown.
    /// </summary>
    private List<ModalMessage> m_modalMessageList;
    /// <summary>
    /// Becomes true ten frames after ActivateSystem; until then queued messages wait.
    /// </summary>
    private bool m_activated;

    //if true, it means we already received the acknowledge for the pending message
    private bool m_receivedMessage;

    //if true, it means the next message has stuff to do before displaying the modal
    private bool m_waitingMessage;

    /// <summary>
    /// Stays true from ShowModal until the panel's hide animation ends, so Update never shows a new
    /// message over one that is still closing.
    /// </summary>
    private bool m_showingModal;
    private bool m_hidingModal;

    /// <summary>
    /// Stays true across consecutive messages, so a queued message reuses the visible background
    /// instead of replaying it.
    /// </summary>
    private bool m_showingBg;
    private bool m_hidingBg;

    /// <summary>
    /// OnClick may be null: AddTrigger skips null actions, but the close callback is still added,
    /// so the Ok button always closes the panel.
    /// </summary>
    public static void AddModal(string Title, string Description, UnityAction OnClick = null, int Priority = NormalPriority, UnityAction OnBeforeShowModal = null)
    {
        if (m_instance != null)
        {
            ModalMessage message = new ModalMessage(Title, Description, OnBeforeShowModal, OnClick, Priority);
            m_instance.AddMessageToList(message);
        }
    }

    public static void AddModal(string Title, string Description, UnityAction OnYes, UnityAction OnNo, int Priority = NormalPriority, UnityAction OnBeforeShowModal = null)
    {
        if (m_instance != null)
        {
            ModalMessage message = new ModalMessage(Title, Description, OnBeforeShowModal, OnYes, OnNo, Priority);
            m_instance.AddMessageToList(message);
        }
    }

    /// <summary>
    /// Called by whoever handles a message's before-show callback once it is ready. ShowNextMessage
    /// clears the flag before invoking that callback, so an Acknowledge sent earlier is discarded,
    /// while one sent from inside the callback still counts.
    /// </summary>
    public static void Acknowledge()
    {
        if (m_instance != null)
        {
            m_instance.m_receivedMessage = true;
        }
    }

    /// <summary>
    /// Re-enables the component and starts the ten-frame delay that sets m_activated.
    /// </summary>
    public static void ActivateSystem()
    {
        if (m_instance != null)
        {
            m_instance.enabled = true;
            m_instance.InternalActivateSystem();
        }
    }

    public static bool IsModalShowed
    {
        get
        {
            // Reads the active state of the instantiated view object itself, not of its Root,
            // which is what ActivateModal toggles.
            return m_instance.m_modalInstantiteObj != null && m_instance.m_modalInstantiteObj.activeSelf;
        }
    }

    /// <summary>
    /// A second manager destroys its own GameObject, so only the first one survives scene loads.
    /// </summary>
    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        m_instance = this;
        m_modalMessageList = new List<ModalMessage>();

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The prefab is instantiated even when no canvas is found; in that case it is not parented and
    /// m_modalView stays null. Resetting the local transform puts the view at the canvas origin at
    /// scale 1.
    /// </summary>
    private void CreateView()
    {
        GameObject modalInstance = Instantiate(m_modalViewObj) as GameObject;
        m_modalInstantiteObj = modalInstance;
        GameObject uiParent = FindUICanvas();

        if (modalInstance != null && uiParent != null)
        {
            Transform modalTransform = modalInstance.transform;
            modalTransform.SetParent(uiParent.transform);
            modalTransform.localPosition = Vector3.zero;
            modalTransform.localRotation = Quaternion.identity;
            modalTransform.localScale = Vector3.one;

            m_modalView = modalInstance.GetComponent<ModalView>();
            m_modalView.Animation[BG_ANIM].layer = 0;
            m_modalView.Animation[BG_ANIM].weight = 1.0f;
            m_modalView.Animation[MODAL_ANIM].layer = 1;
            m_modalView.Animation[MODAL_ANIM].weight = 1.0f;

            modalInstance.SetActive(false);
        }
    }

    /// <summary>
    /// Prefers the application's in-game UI transform, falls back to a scene object named
    /// "UICanvas", and returns null if neither exists.
    /// </summary>
    private GameObject FindUICanvas()
    {
        if (RRApplication.Instance != null)
        {
            return RRApplication.Instance.UI.IngameUITransform.gameObject;
        }

        return GameObject.Find("UICanvas");
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the reference, so a destroyed duplicate does not
        // unset the live manager.
        if (m_instance != null && m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// The first branch starts the next message when nothing is showing or waiting. Otherwise, once
    /// the background, panel and any acknowledgement are all finished, the root is hidden. After
    /// activation the component is also disabled, which stops Update until AddMessageToList or
    /// ActivateSystem enables it again.
    /// </summary>
    private void Update()
    {
        if (m_activated && !m_showingModal && !m_waitingMessage && m_modalMessageList.Count > 0)
        {
            ActivateModal();
            // Without a view (no canvas yet) the message stays queued for a later frame.
            if (m_modalView != null)
            {
                ShowNextMessage();
            }
        }
        else
        {
            if (!m_showingBg && !m_showingModal && !m_waitingMessage)
            {
                ActivateModal(false);

                if (enabled && m_activated)
                {
                    enabled = false;
                }
            }
        }
    }

    private void InternalActivateSystem()
    {
        StartCoroutine(InternalActivateSystemCR());
    }

    /// <summary>
    /// m_activated is set only after ten yielded frames, and Update never disables the component
    /// before that.
    /// </summary>
    private IEnumerator InternalActivateSystemCR()
    {
        const int frames = 10;

        for (int i = 0; i < frames; ++i)
        {
            yield return null;
        }

        m_activated = true;
    }

    /// <summary>
    /// The view is created lazily. The root's state and the navigation context are changed only
    /// when the requested state differs from the current one, so the per-frame call from Update
    /// does not push or pop the context repeatedly. The context is only pushed or popped while a
    /// map instance and the context manager both exist.
    /// </summary>
    private void ActivateModal(bool p_activate = true)
    {
        if (m_modalView == null && FindUICanvas() != null)
        {
            CreateView();
        }

        // The view or its root can be missing if the canvas was not found; in that case nothing
        // is shown.
        if (m_modalView == null || m_modalView.Root == null)
        {
            return;
        }

        if (m_modalView.Root.gameObject.activeSelf == p_activate)
        {
            return;
        }

        m_modalView.Root.gameObject.SetActive(p_activate);

        if (RRMap.Instance != null && Branevia.HorizonChase.UINavigation.Context.UIHNavContextManager.instance != null)
        {
            if (p_activate)
            {
                Branevia.HorizonChase.UINavigation.Context.UIHNavContextManager.instance.PushNavContext(m_modalView.GetComponent<Branevia.HorizonChase.UINavigation.Context.UINavContext>());
            }
            else
            {
                Branevia.HorizonChase.UINavigation.Context.UIHNavContextManager.instance.PopNavContext(m_modalView.GetComponent<Branevia.HorizonChase.UINavigation.Context.UINavContext>());
            }
        }
    }

    /// <summary>
    /// Skips past every entry whose priority is less than or equal to the new one, so equal
    /// priorities keep arrival order. Example: queued priorities [1, 1, 2]: adding 1 inserts at
    /// index 2, while adding -10 inserts at index 0.
    /// </summary>
    private void AddMessageToList(ModalMessage p_message)
    {
        int index = 0;
        while (index < m_modalMessageList.Count && p_message.Priority >= m_modalMessageList[index].Priority)
        {
            index++;
        }

        m_modalMessageList.Insert(index, p_message);

        // Re-enables Update in case it disabled itself while the queue was empty.
        if (!enabled)
        {
            enabled = true;
        }
    }

    /// <summary>
    /// Expects a non-empty list, which Update checks. The message is removed before display so it
    /// can never be shown twice.
    /// </summary>
    private void ShowNextMessage()
    {
        ModalMessage msg = m_modalMessageList[0];
        m_modalMessageList.RemoveAt(0);

        if (m_modalView != null)
        {
            if (msg.OnBeforeMessage == null)
            {
                SetupModal(msg);
                ShowBackground();
                ShowModal();
            }
            else
            {
                m_waitingMessage = true;
                m_receivedMessage = false;
                StartCoroutine(SetupAndShowModalAfterMessage(msg));
            }
        }
    }

    /// <summary>
    /// While this waits, m_waitingMessage keeps Update from showing another message or hiding the
    /// root.
    /// </summary>
    private IEnumerator SetupAndShowModalAfterMessage(ModalMessage p_message)
    {
        p_message.OnBeforeMessage();

        while (!m_receivedMessage)
        {
            yield return null;
        }

        m_receivedMessage = false;
        m_waitingMessage = false;

        SetupModal(p_message);
        ShowBackground();
        ShowModal();
    }

    private void SetupText(string p_title, string p_description)
    {
        m_modalView.Title.text = p_title;
        m_modalView.Description.text = p_description;
    }

    private void SetupModal(ModalMessage p_message)
    {
        SetupText(p_message.Title, p_message.Description);
        SetupModalTriggers(p_message);
        EnableModalButtons(p_message.Type);
    }

    /// <summary>
    /// Old click entries are cleared first, then up to three are added per button: the caller's
    /// action, the close check, and a callback that removes that button's click entries so it
    /// cannot fire again for the same message.
    /// </summary>
    private void SetupModalTriggers(ModalMessage p_message)
    {
        switch (p_message.Type)
        {
            case ModalType.YesNo: //Yes no case
                ClearTriggers(m_modalView.YesTrigger, EventTriggerType.PointerClick); //Clear Button Click
                ClearTriggers(m_modalView.NoTrigger, EventTriggerType.PointerClick); //Clear Button Click

                AddTrigger(m_modalView.YesTrigger, p_message.OnYes, CheckCloseModalAndBackground,
                           () => { ClearTriggers(m_modalView.YesTrigger, EventTriggerType.PointerClick); });

                AddTrigger(m_modalView.NoTrigger, p_message.OnNo, CheckCloseModalAndBackground,
                           () => { ClearTriggers(m_modalView.NoTrigger, EventTriggerType.PointerClick); });
                break;

            case ModalType.Ok: //Ok case
                ClearTriggers(m_modalView.OkTrigger, EventTriggerType.PointerClick); //Clear Button Click

                AddTrigger(m_modalView.OkTrigger, p_message.OnYes, CheckCloseModalAndBackground,
                           () => { ClearTriggers(m_modalView.OkTrigger, EventTriggerType.PointerClick); });
                break;
        }
    }

    /// <summary>
    /// YesNo shows the Yes and No buttons only; Ok shows only the Ok button.
    /// </summary>
    private void EnableModalButtons(ModalType p_modalType)
    {
        m_modalView.YesRoot.SetActive(p_modalType == ModalType.YesNo);
        m_modalView.NoRoot.SetActive(p_modalType == ModalType.YesNo);

        m_modalView.OkRoot.SetActive(p_modalType == ModalType.Ok);
    }

    /// <summary>
    /// Removes entries of each listed event type; entries of other types stay.
    /// </summary>
    private void ClearTriggers(EventTrigger p_trigger, params EventTriggerType[] p_types)
    {
        for (int i = 0; i < p_types.Length; ++i)
        {
            p_trigger.triggers.RemoveAll(a => (a.eventID == p_types[i]));
        }
    }

    /// <summary>
    /// Each non-null action becomes its own PointerClick entry, adapted to the entry's
    /// BaseEventData callback.
    /// </summary>
    private void AddTrigger(EventTrigger p_trigger, params UnityAction[] p_onTrigger)
    {
        if (p_trigger == null)
        {
            return;
        }

        for (int i = 0; i < p_onTrigger.Length; ++i)
        {
            if (p_onTrigger[i] != null)
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.AddListener(p_onTrigger[i].Encapsulate<BaseEventData>());
                p_trigger.triggers.Add(entry);
            }
        }
    }

    /// <summary>
    /// With more messages queued the background stays up, and the next message's ShowBackground
    /// returns early because m_showingBg is still true.
    /// </summary>
    private void CheckCloseModalAndBackground()
    {
        HideModal();

        if (m_modalMessageList.Count <= 0)
        {
            HideBackground();
        }
    }

    ///<summary>
    /// Returns an action that clears the click triggers of the given trigger on the next frame.
    ///</summary>
    private UnityAction ClearTriggerNextFrame(EventTrigger p_trigger)
    {
        return () => { StartCoroutine(ClearTriggerNextFrameCR(p_trigger)); };
    }

    private IEnumerator ClearTriggerNextFrameCR(EventTrigger p_trigger)
    {
        yield return null; //Wait for next frame
        ClearTriggers(p_trigger, EventTriggerType.PointerClick);
    }

    private void ShowBackground()
    {
        if (m_showingBg)
        {
            return;
        }

        m_showingBg = true;
        m_hidingBg = false;

        m_modalView.Animation[BG_ANIM].speed = 1.0f;
        // Rewinding makes a replay start from the first frame even if a previous run was cut
        // short.
        m_modalView.Animation.Rewind(BG_ANIM); //force animation to start from scratch, useful when hiding before it finishes
        m_modalView.Animation.Play(BG_ANIM);
    }

    /// <summary>
    /// Plays the clip backwards from its end (normalizedTime 1, speed -1); the coroutine clears the
    /// flags once playback stops.
    /// </summary>
    private void HideBackground()
    {
        if (!m_showingBg || m_hidingBg)
        {
            return;
        }

        m_hidingBg = true;

        m_modalView.Animation[BG_ANIM].normalizedTime = 1.0f;
        m_modalView.Animation[BG_ANIM].speed = -1.0f;
        m_modalView.Animation.Play(BG_ANIM);

        StartCoroutine(HideBackgroundCR());
    }

    private IEnumerator HideBackgroundCR()
    {
        // Also exits when the view is gone, so the flags are not left set forever.
        while (!_IsModalViewDisposed() && m_modalView.Animation.IsPlaying(BG_ANIM))
        {
            yield return null;
        }

        m_showingBg = false;
        m_hidingBg = false;
    }

    private void ShowModal()
    {
        if (m_showingModal)
        {
            return;
        }

        m_showingModal = true;
        m_hidingBg = false;

        m_modalView.Animation[MODAL_ANIM].speed = 1.0f;
        m_modalView.Animation.Rewind(MODAL_ANIM);
        m_modalView.Animation.Play(MODAL_ANIM);

        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    /// <summary>
    /// If the view was already destroyed the flags are reset at once; otherwise Update would stay
    /// blocked on m_showingModal.
    /// </summary>
    private void HideModal()
    {
        if (!m_showingModal || m_hidingModal)
        {
            return;
        }

        m_hidingModal = true;

        if (_IsModalViewDisposed())
        {
            m_showingModal = false;
            m_hidingModal = false;
        }
        else
        {
            m_modalView.Animation[MODAL_ANIM].normalizedTime = 1.0f;
            m_modalView.Animation[MODAL_ANIM].speed = -1.0f;
            m_modalView.Animation.Play(MODAL_ANIM);

            StartCoroutine(HideModalCR());
        }
    }

    private IEnumerator HideModalCR()
    {
        while (!_IsModalViewDisposed() && m_modalView.Animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        m_showingModal = false;
        m_hidingModal = false;
    }

    // When we go back to map, modalView.gameobject is destroyed, so actually just use modalView.animation
    private bool _IsModalViewDisposed()
    {
        if (m_modalView != null && m_modalView.Animation != null && m_modalView.Animation.GetClip(MODAL_ANIM) != null)
        {
            return false;
        }

        return true;
    }
}
