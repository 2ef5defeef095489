/*
 * Shows toast messages on the UI root, either one at a time from a queue or as a single pinned
 * resident message. Queued toasts go through ShowToastMessage into ToastMessageQueue, and
 * StartShowToastMessage polls every frame, building the head entry with ShowToastMessageObj only
 * when the previous one is over. Each toast's DOTween sequence dequeues its entry near its end,
 * which lets the coroutine start the next. The resident toast lives in ResidentToastObj and is
 * hidden by alpha, never deactivated. It fades out while a queued toast plays, and
 * isResidentToastHide keeps it hidden regardless. ISetUISize runs a frame later to resize the
 * bubble once the text layout is known.
 */
using COMMON;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ViewToast : UI.UIView
    {
        /// <summary>
        /// the Root's transform of Toast
        /// </summary>
        Transform ToastRoot;
        /// <summary>
        /// the MessageObj of Toast
        /// </summary>
        GameObject MessageObj;
        /// <summary>
        /// the play clip
        /// </summary>
        AudioClip toastAudioClip;
        /// <summary>
        /// the transform to play clip
        /// </summary>
        Transform AudioPlayRoot;

        /// <summary>
        /// ToastMessage Queue
        /// </summary>
        Queue<COMMON.ToastEntity> ToastMessageQueue = new Queue<ToastEntity>();
        /// <summary>
        /// Is the current MessageOver?
        /// </summary>
        bool isCurrentToastMessageOver = true;
        /// <summary>
        /// ResidentToastObj instance
        /// </summary>
        GameObject ResidentToastObj;
        /// <summary>
        /// is the ResidentToastObj Hide
        /// </summary>
        bool isResidentToastHide;
        /// <summary>
        /// Queued toasts start here, 50 units below their resting y of 362, so they slide up while
        /// fading in.
        /// </summary>
        Vector3 mStartVec3 = new Vector3(0, 312, 0);
        /// <summary>
        /// True while the StartShowToastMessage coroutine runs; keeps a second coroutine from
        /// starting.
        /// </summary>
        private bool isToastMessage;
        /// <summary>
        /// The queued toast currently on screen, kept so a newly opened view can be pushed under
        /// it; cleared when its sequence completes.
        /// </summary>
        GameObject ToastingMessageObj;
        /// <summary>
        /// Both roots come from the object named "UIViewRoot", so it must exist before this view
        /// wakes.
        /// </summary>
        void Awake()
        {
            ToastRoot = GameObject.Find("UIViewRoot").transform;
            MessageObj = Resources.Load<GameObject>("ToastMessageObj");
            toastAudioClip = Resources.Load<AudioClip>("Audios/sfx_common_toast");
            AudioPlayRoot = GameObject.Find("UIViewRoot").transform;

            // Only logs; later code still uses MessageObj and toastAudioClip as loaded.
            if (MessageObj == null || toastAudioClip == null)
            {
                Debug.LogError("can not find MessageObj or toastAudioClip");
            }
            // Each Register here is undone in OnDestroy with the same id and handler.
            EventMachine.Register(CommonEventID.Event_UIView_Toast, OnToast);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);

            EventMachine.Register(ToastEvent.HideResidentToast, HideResidentMessage);
            EventMachine.Register(ToastEvent.ClearResidentToast, CLearResidentMessage);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Toast, OnToast);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);

            EventMachine.Unregister(ToastEvent.HideResidentToast, HideResidentMessage);
            EventMachine.Unregister(ToastEvent.ClearResidentToast, CLearResidentMessage);
        }

        void OnToast(params object[] args)
        {
            // Anything other than a ToastEntity in args[0] is ignored.
            COMMON.ToastEntity entity = args[0] as COMMON.ToastEntity;
            if (entity == null)
            {
                return;
            }
            // Requests resident hiding through the same event this view listens to, before showing
            // the new entry.
            if (entity.isHide)
            {
                EventMachine.SendEvent(ToastEvent.HideResidentToast, true);
            }
            ShowToastMessage(entity);
        }

        void OnUIViewOpen(params object[] args)
        {
            // args[0] must be a ModuleType; the cast throws otherwise.
            COMMON.ModuleType model = (COMMON.ModuleType)args[0];
            if (ToastingMessageObj != null)
            {
                // Moving the toast to the last sibling draws it above the view that was just
                // opened.
                ToastingMessageObj.transform.SetAsLastSibling();
            }
            // The resident toast is raised for every module except MT_Loading, which is left on
            // top of it.
            if (ResidentToastObj != null && model != ModuleType.MT_Loading)
            {
                ResidentToastObj.transform.SetAsLastSibling();
            }
        }

        void ShowToastMessage(COMMON.ToastEntity entity)
        {
            // Resident entries bypass the queue and replace any pinned message at once.
            if (entity.isResident)
            {
                ShowResidentMessage(entity);
            }
            else
            {
                // Only the most recently queued entry is compared. Queue [A] plus A is dropped,
                // but [A, B] plus A is kept. The head stays queued while showing, so repeating the
                // visible toast is also dropped.
                if (ToastMessageQueue.Count > 0)
                {
                    COMMON.ToastEntity toastInfo = ToastMessageQueue.Last();
                    if (toastInfo != null && toastInfo.content.Equals(entity.content))
                    {
                        return;
                    }
                }
                ToastMessageQueue.Enqueue(entity);
                // Starts the coroutine only when none is running; otherwise the running loop picks
                // up the new entry.
                if (!isToastMessage)
                {
                    isToastMessage = true;
                    StartCoroutine(StartShowToastMessage());
                }
            }

        }

        /// <summary>
        /// Each call destroys the earlier pinned object, if any, and creates a new one in
        /// ResidentToastObj.
        /// </summary>
        void ShowResidentMessage(COMMON.ToastEntity entity)
        {
            Debug.Log("ShowResidentMessage:" + entity.content + " " + entity.iconType);
            // Removes the previous pinned object so at most one resident toast exists.
            CLearResidentMessage();
            GameObject residentMessageObj = GameObject.Instantiate(MessageObj);
            residentMessageObj.transform.SetParent(ToastRoot);
            // Kept at zero scale until ISetUISize sets it to one after the layout pass.
            residentMessageObj.transform.localScale = Vector3.zero;
            residentMessageObj.name = "ResidentToastObj";
            // Resident content is a language key and is translated, while queued toasts show
            // entity.content as given.
            residentMessageObj.transform.Find("Text").GetComponent<Text>().text = Languages.GetTextByKey(entity.content);
            residentMessageObj.transform.Find("Text").gameObject.AddComponent<TextLanguages>();
            // On a language change the text is re-translated and the bubble resized again.
            residentMessageObj.transform.Find("Text").gameObject.GetComponent<TextLanguages>().SetChangeCallback(() =>
            {
                residentMessageObj.transform.Find("Text").GetComponent<Text>().text = Languages.GetTextByKey(entity.content);
                StartCoroutine(ISetUISize(residentMessageObj, false));
            });
            if (entity.iconType != ToastIconType.None)
            {
                residentMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().gameObject.SetActive(true);
                if (entity.iconType == ToastIconType.Error)
                {
                    residentMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Popup_Error");

                }
                else if (entity.iconType == ToastIconType.Sucess)
                {
                    residentMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/Popup_Succed");

                }
                else if (entity.iconType == ToastIconType.Warning)
                {
                    residentMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/MediaUIs/Attention");
                }
                // With an icon the text shifts right 27 and the bubble gets 126 of padding;
                // without one the text is centred with 72 of padding.
                residentMessageObj.transform.Find("Text").localPosition = new Vector2(27, 0);
                Vector2 delta = residentMessageObj.transform.Find("Text").GetComponent<RectTransform>().sizeDelta;
                residentMessageObj.GetComponent<RectTransform>().sizeDelta = new Vector2(delta.x + 126, delta.y);
                StartCoroutine(ISetUISize(residentMessageObj, false));
            }
            else
            {
                residentMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().gameObject.SetActive(false);
                residentMessageObj.transform.Find("Text").localPosition = Vector3.zero;
                Vector2 delta = residentMessageObj.transform.Find("Text").GetComponent<RectTransform>().sizeDelta;
                residentMessageObj.GetComponent<RectTransform>().sizeDelta = new Vector2(delta.x + 72, delta.y);
                StartCoroutine(ISetUISize(residentMessageObj, true));
            }
            residentMessageObj.SetActive(true);
            residentMessageObj.transform.localScale = Vector3.zero;
            CanvasGroup canvasGroup = residentMessageObj.GetComponent<CanvasGroup>();
            // Same resting y that queued toasts slide up to, so both share the same spot.
            residentMessageObj.GetComponent<RectTransform>().localPosition = new Vector3(0, 362, 0);
            residentMessageObj.GetComponent<CanvasGroup>().alpha = 1;
            ResidentToastObj = residentMessageObj;
            // The icon fades between full and 0.1 alpha every 0.3 s, looping forever until the
            // object is destroyed.
            residentMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().DOFade(0.1f, 0.3f).SetLoops(-1, LoopType.Yoyo);
            // Starts invisible if a queued toast is playing or the resident toast is hidden; the
            // toast callback restores alpha later.
            if (isToastMessage)
            {
                residentMessageObj.GetComponent<CanvasGroup>().alpha = 0;
            }
            if (isResidentToastHide)
            {
                residentMessageObj.GetComponent<CanvasGroup>().alpha = 0;
            }
        }

        /// <summary>
        /// args[0] must be a bool. Only alpha changes, so the object keeps its layout and
        /// listeners.
        /// </summary>
        void HideResidentMessage(params object[] args)
        {
            bool isHide = (bool)args[0];
            // A request matching the current state does nothing.
            if (isHide == isResidentToastHide)
            {
                return;
            }
            if (isHide)
            {
                if (ResidentToastObj != null)
                {
                    ResidentToastObj.GetComponent<CanvasGroup>().alpha = 0;
                }
                isResidentToastHide = true;
            }
            else
            {
                if (ResidentToastObj != null)
                {
                    ResidentToastObj.GetComponent<CanvasGroup>().alpha = 1;
                }
                isResidentToastHide = false;
            }
        }

        /// <summary>
        /// Accepts event args but ignores them, so it also serves as a direct call from
        /// ShowResidentMessage.
        /// </summary>
        void CLearResidentMessage(params object[] args)
        {
            if (ResidentToastObj != null)
            {
                GameObject.Destroy(ResidentToastObj);
                ResidentToastObj = null;
            }
        }

        /// <summary>
        /// Polls once per frame instead of waiting on a signal; the sequence callback sets
        /// isCurrentToastMessageOver, and the next frame shows the new head.
        /// </summary>
        IEnumerator StartShowToastMessage()
        {
            while (ToastMessageQueue.Count > 0)
            {
                if (isCurrentToastMessageOver)
                {
                    isCurrentToastMessageOver = false;
                    // First() only peeks; the entry stays queued until the sequence callback
                    // dequeues it, which also makes it count in deduplication.
                    COMMON.ToastEntity entity = ToastMessageQueue.First();
                    ShowToastMessageObj(entity);
                }
                yield return true;
            }
            // Clearing the flag lets the next ShowToastMessage start a fresh coroutine.
            isToastMessage = false;
            yield return true;
        }

        private void ShowToastMessageObj(COMMON.ToastEntity entity)
        {
            Debug.Log("ToastMessage----->:" + entity.content + " " + entity.iconType);
            // The sound plays once per displayed toast, at the UI root position.
            AudioSource.PlayClipAtPoint(toastAudioClip, AudioPlayRoot.position);
            GameObject toastMessageObj = GameObject.Instantiate(MessageObj);
            toastMessageObj.transform.SetParent(ToastRoot);
            toastMessageObj.transform.localScale = Vector3.zero;
            toastMessageObj.transform.Find("Text").GetComponent<Text>().text = entity.content;
            if (entity.iconType != ToastIconType.None)
            {
                toastMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().gameObject.SetActive(true);
                if (entity.iconType == ToastIconType.Error)
                {
                    toastMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Popup_Error");
   
                }
                else if (entity.iconType == ToastIconType.Sucess)
                {
                    toastMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/Popup_Succed");

                }
                else if (entity.iconType == ToastIconType.Warning)
                {
                    toastMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/MediaUIs/Attention");
                }
                toastMessageObj.transform.Find("Text").localPosition = new Vector2(27, 0);
                Vector2 delta = toastMessageObj.transform.Find("Text").GetComponent<RectTransform>().sizeDelta;
                toastMessageObj.GetComponent<RectTransform>().sizeDelta = new Vector2(delta.x + 126, delta.y);
                StartCoroutine(ISetUISize(toastMessageObj, false));
            }
            else
            {
                toastMessageObj.transform.Find("Text/IconImage").GetComponent<Image>().gameObject.SetActive(false);
                toastMessageObj.transform.Find("Text").localPosition = Vector3.zero;   
                Vector2 delta = toastMessageObj.transform.Find("Text").GetComponent<RectTransform>().sizeDelta;
                toastMessageObj.GetComponent<RectTransform>().sizeDelta = new Vector2(delta.x + 72, delta.y);
                StartCoroutine(ISetUISize(toastMessageObj, true));
            }
            // Starts transparent at scale zero; the sequence fades it in and ISetUISize scales it
            // up after the layout pass.
            toastMessageObj.GetComponent<CanvasGroup>().alpha = 0;
            toastMessageObj.SetActive(true);
            toastMessageObj.transform.localScale = Vector3.zero;
            CanvasGroup canvasGroup = toastMessageObj.GetComponent<CanvasGroup>();
            toastMessageObj.GetComponent<RectTransform>().localPosition = mStartVec3;
            // Timeline: 0 to 0.3 s rises from 312 to 362 while fading in, holds 2.8 s, then 3.1 to
            // 3.4 s rises to 422 while fading out.
            var _sequence = DOTween.Sequence();
            var tween1 = toastMessageObj.transform.DOLocalMoveY(362, 0.3f);
            var tween2 = canvasGroup.DOFade(1, 0.3f);
            var tween3 = toastMessageObj.transform.DOLocalMoveY(422, 0.3f);
            var tween4 = canvasGroup.DOFade(0, 0.3f);
            _sequence.Append(tween1);
            _sequence.Join(tween2);
            // A visible resident toast fades out so the two do not overlap.
            if (ResidentToastObj != null && !isResidentToastHide)
            {
                ResidentToastObj.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
            }
            float delay = 2.8f;
            _sequence.AppendInterval(delay);
            // The callback lands at 3.1 s, when the hold ends and the exit begins, so the next
            // toast can start while this one is still fading out.
            _sequence.InsertCallback(delay + 0.3f, () =>
            {
                // Dequeues the entry that ShowToastMessageObj peeked and lets the coroutine move
                // on.
                ToastMessageQueue.Dequeue();
                isCurrentToastMessageOver = true;
                // The resident toast fades back in only after the last queued toast, not between
                // toasts.
                if (ToastMessageQueue.Count <= 0)
                {
                    if (ResidentToastObj != null && !isResidentToastHide)
                    {
                        ResidentToastObj.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                    }
                }
            });
            _sequence.Append(tween3);
            _sequence.Join(tween4);
            ToastingMessageObj = toastMessageObj;
            // Destroys the object when the exit finishes and clears the reference used by
            // OnUIViewOpen.
            _sequence.OnComplete(() =>
            {
                GameObject.DestroyImmediate(toastMessageObj);
                ToastingMessageObj = null;
            });
        }
        /// <summary>
        /// Resizes the bubble to fit its text, using the same offsets and padding as the callers,
        /// then makes it visible at full scale.
        /// </summary>
        IEnumerator ISetUISize(GameObject obj, bool isText)
        {
            // The object may already be destroyed by the time this runs; it is checked again after
            // the wait.
            if (obj == null)
            {
                yield break;
            }
            if (obj.transform.Find("Text")!=null)
            {
                // Forces the text layout to rebuild so its sizeDelta reflects the new text.
                LayoutRebuilder.ForceRebuildLayoutImmediate(obj.transform.Find("Text").GetComponent<RectTransform>());            
            }
            
            // Waiting for the end of the frame lets layout settle before the size is read.
            yield return new WaitForEndOfFrame();
            if (obj == null)
            {
                yield break;
            }
            if (isText)
            {
                // isText true means no icon: the icon is hidden and the text centred with 72
                // padding.
                obj.transform.Find("Text/IconImage").GetComponent<Image>().gameObject.SetActive(false);
                obj.transform.Find("Text").localPosition = Vector3.zero;
                Vector2 delta = obj.transform.Find("Text").GetComponent<RectTransform>().sizeDelta;
                obj.GetComponent<RectTransform>().sizeDelta = new Vector2(delta.x + 72, delta.y);
            }
            else
            {
                obj.transform.Find("Text").localPosition = new Vector2(27, 0);
                Vector2 delta = obj.transform.Find("Text").GetComponent<RectTransform>().sizeDelta;
                obj.GetComponent<RectTransform>().sizeDelta = new Vector2(delta.x + 126, delta.y);
            }
            obj.SetActive(true);
            // Scale was held at zero until now so the bubble never shows at its unfitted size.
            obj.transform.localScale = Vector3.one;
        }
    }

}
