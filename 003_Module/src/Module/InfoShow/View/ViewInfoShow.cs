/*
 * Shows one prompt dialog built from a fixed child hierarchy. Awake takes the dialog's ID from the
 * shared COMMON.InfoShow.CurrentInfoShowID, registers three event handlers and sends the robot
 * lock event with true, and OnDestroy undoes each of those steps. The InfoShow event carries a
 * PromptType that selects a one-button message, a two-button message or a scrollable toggle list.
 * Messages measured wider than MAX_LEN switch to the LongContent layout. DestroySelf animates the
 * dialog away, decrements the shared counter and calls ClosePrompt once the counter reaches -1.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    public class ViewInfoShow : MonoBehaviour
    {
        /// <summary>
        /// The flag is static, so every instance shares it. Awake sets it true and OnDestroy sets
        /// it false, so it reflects whichever of those ran last. IsExit exposes it read-only.
        /// </summary>
        private static bool mIsExist;
        public static bool IsExit
        {
            get { return mIsExist; }
        }

        /// <summary>
        /// Copied in Awake from the shared counter. OnInfoShow acts only on events whose trailing
        /// ID argument equals this value, so several stacked dialogs can each pick their own
        /// content out of one broadcast event.
        /// </summary>
        public int ID;
        /// <summary>
        /// Compared against CalculateLengthOfText, which sums glyph advances rather than counting
        /// characters. For example, 300 glyphs of advance 26 give exactly 7800 and still use the
        /// short layout, while one more such glyph switches to LongContent.
        /// </summary>
        private const int MAX_LEN = 7800;

        /// <summary>
        /// Reads and writes only the short layout's title, looking up the child on every access.
        /// LongContent has its own title, which this property does not touch.
        /// </summary>
        public string Title
        {
            get
            {
                return transform.Find("BackGroundCopy/Title").GetComponent<Text>().text;
            }
            set
            {
                transform.Find("BackGroundCopy/Title").GetComponent<Text>().text = value;
            }
        }

        /// <summary>
        /// This is the content text of the short layout. CalculateLengthOfText measures with this
        /// same Text's font, size and style.
        /// </summary>
        public string Info
        {
            get
            {
                return transform.Find("BackGround/ContentText").GetComponent<Text>().text;
            }
            set
            {
                transform.Find("BackGround/ContentText").GetComponent<Text>().text = value;
            }
        }

        private void Awake()
        {
            // The ID is captured only here, so whoever creates the dialog must set
            // CurrentInfoShowID to the intended value before this component awakes.
            ID = COMMON.InfoShow.CurrentInfoShowID;

            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_UIView_InfoShow, OnInfoShow);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_UIView_Open, OnCreateUIView);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            // Every Awake sends the lock event with true and every OnDestroy sends it with false,
            // so the pairs balance for each instance that is destroyed.
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RobotLockControl, true);
            mIsExist = true;
        }
        private void OnDestroy()
        {
            // Unregisters the same three method groups that Awake registered, so the event machine
            // keeps no delegate to a destroyed object.
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_UIView_InfoShow, OnInfoShow);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_UIView_Open, OnCreateUIView);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RobotLockControl, false);
            mIsExist = false;
        }

        public void DestroySelf()
        {
            // The buttons are disabled first so that no further click can run an action during the
            // 0.1 second closing animation.
            Button[] btns = this.GetComponentsInChildren<Button>();
            foreach (Button i in btns)
            {
                i.interactable = false;
            }
            // Stops any tween still running on the RectTransform, so the closing scale tween is
            // the only one driving it.
            this.GetComponent<RectTransform>().DOKill();
            this.GetComponent<CanvasGroup>().DOFade(0.2f, 0.1f);
            // The fade to alpha 0.2 and the scale to 0.4 both last 0.1 s. Only the scale tween's
            // completion runs the cleanup, so the counter drops once per call.
            this.GetComponent<RectTransform>().DOScale(0.4f, 0.1f).OnComplete(() =>
            {
                // With one dialog of ID 0, the counter goes from 0 to -1 and ClosePrompt is
                // called. With two stacked dialogs and the counter at 1, closing one leaves 0 and
                // the prompt stays. Unity defers Destroy to the end of the frame, so OnDestroy
                // runs after this callback.
                COMMON.InfoShow.CurrentInfoShowID--;
                UnityEngine.Object.Destroy(this.gameObject);
                if (COMMON.InfoShow.CurrentInfoShowID <= -1)
                {
                    COMMON.InfoShow.ClosePrompt();
                }
            }).SetEase(Ease.OutSine);
        }

        /// <summary>
        /// The positions of arguments after args[0] depend on the PromptType, and each one is cast
        /// directly. An argument of the wrong type throws InvalidCastException, and too few
        /// arguments throw IndexOutOfRangeException. Every branch checks the ID first, so dialogs
        /// with other IDs return early.
        /// </summary>
        private void OnInfoShow(params object[] args)
        {
            /*
             * 1.普通提示
             * 2.一个选择
             * 3.选择输入序号
             */
            COMMON.PromptType promptType = (COMMON.PromptType)args[0];

            // Normal layout: args[1] is the message, args[2] the OK action, args[3] the title,
            // args[4] the OK label and args[5] the target ID.
            if (promptType == COMMON.PromptType.Normal)
            {
                if ((int)args[5] != ID)
                {
                    return;
                }
                transform.GetComponent<CanvasGroup>().alpha = 1;
                // 参数说明
                // 内容 <TypeOne,AleadyOneButton>
                string info = (string)args[1];
                Action action = (Action)args[2];
                string title = (string)args[3];
                string okBtn = (string)args[4];
                // 可见控件激活，隐藏控件关闭
                if (CalculateLengthOfText(info) <= MAX_LEN)
                {

                    // Short layout: both background panels are visible with the one-button Panel,
                    // while SelectPanel, MultiSelect and LongContent are hidden.
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy/Panel").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy/SelectPanel").gameObject.SetActive(false);
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(false);

                    // 指定内容
                    Info = (string)args[1];
                    // 提示框可以关闭，并且OK无需传入Action
                    if (action != null)
                    {
                        // With a null action, this code adds no listener. The delegate calls the
                        // action on each click.
                        transform.Find("BackGroundCopy/Panel/OKButton").GetComponent<Button>().onClick.AddListener(delegate { action(); });
                    }
                    // 是否有标题单独设置
                    if ((string)args[3] != "") { Title = (string)args[3]; }
                    // As with the title on the line above, an empty string keeps the current text.
                    // A null string is not equal to the empty string, so it is assigned.
                    if ((string)args[4] != "") { transform.Find("BackGroundCopy/Panel/OKButton/Text").GetComponent<Text>().text = (string)args[4]; }
                    // Forces BackGround's layout to update now so its sizeDelta reflects the new
                    // text in this frame. Reading sizeDelta before the rebuild would give the
                    // previous size. The result is then copied to BackGroundCopy so both panels
                    // match.
                    transform.Find("BackGround").GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("BackGround").GetComponent<RectTransform>());
                    transform.Find("BackGroundCopy").GetComponent<RectTransform>().sizeDelta = transform.Find("BackGround").GetComponent<RectTransform>().sizeDelta;
                }
                else
                {
                    // Long layout: BackGround stays active, but its ContentText is not set here.
                    // The text goes into LongContent's scrollable ContentText, and the one-button
                    // Panel is shown.
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(false);
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(true);
                    transform.Find("LongContent/Panel").gameObject.SetActive(true);
                    transform.Find("LongContent/SelectPanel").gameObject.SetActive(false);
                    Transform longContent = transform.Find("LongContent");
                    // Unlike the short layout, this path skips both null and empty values and
                    // leaves the existing text.
                    if (!string.IsNullOrEmpty(title))
                    {
                        longContent.Find("Title").GetComponent<Text>().text = title;
                    }
                    if (!string.IsNullOrEmpty(info))
                    {
                        longContent.Find("ContentTextRect/ContentText").GetComponent<Text>().text = info;
                    }

                    if (!string.IsNullOrEmpty(okBtn))
                    {
                        longContent.Find("Panel/OKButton/Text").GetComponent<Text>().text = okBtn;
                    }

                    if (action != null)
                    {
                        // 指定内容
                        longContent.Find("Panel/OKButton").GetComponent<Button>().onClick.AddListener(delegate { action(); });
                    }
                }
            }
            else if (promptType == COMMON.PromptType.Select)
            {
                // Select layout: args[1] is the message, args[2] the OK action, args[3] the cancel
                // action, args[4] the title, args[5] the cancel label, args[6] the OK label and
                // args[7] the target ID.
                if ((int)args[7] != ID)
                {
                    return;
                }
                transform.GetComponent<CanvasGroup>().alpha = 1;
                // 参数说明
                // 内容 <TypeOne,AleadyTwoButton>
                string info = (string)args[1];
                Action action = (Action)args[2];
                Action cancle = (Action)args[3];
                string title = (string)args[4];
                string cancleBtn = (string)args[5];
                string okBtn = (string)args[6];
                // 可见控件激活，隐藏控件关闭
                if (CalculateLengthOfText(info) <= MAX_LEN)
                {

                    // Short two-button layout, in which SelectPanel replaces the one-button Panel.
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy/Panel").gameObject.SetActive(false);
                    transform.Find("BackGroundCopy/SelectPanel").gameObject.SetActive(true);
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(false);

                    // 指定内容
                    Info = (string)args[1];
                    // 提示框可以自动关闭，并且OK无需传入Action
                    if (action != null)
                    {
                        transform.Find("BackGroundCopy/SelectPanel/OKButton").GetComponent<Button>().onClick.AddListener(delegate { action(); });
                    }
                    if (cancle != null)
                    {
                        // Each callback is attached independently, so either may be null while the
                        // other still runs.
                        transform.Find("BackGroundCopy/SelectPanel/CancelButton").GetComponent<Button>().onClick.AddListener(delegate { cancle(); });
                    }

                    // Same rule as the Normal branch: an empty string keeps the text and a null
                    // string is assigned.
                    if ((string)args[4] != "") { Title = (string)args[4]; }
                    if ((string)args[5] != "") { transform.Find("BackGroundCopy/SelectPanel/CancelButton/Text").GetComponent<Text>().text = (string)args[5]; }
                    if ((string)args[6] != "") { transform.Find("BackGroundCopy/SelectPanel/OKButton/Text").GetComponent<Text>().text = (string)args[6]; }

                    // Same rebuild-then-copy order as in the Normal branch.
                    transform.Find("BackGround").GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("BackGround").GetComponent<RectTransform>());
                    transform.Find("BackGroundCopy").GetComponent<RectTransform>().sizeDelta = transform.Find("BackGround").GetComponent<RectTransform>().sizeDelta;
                }
                else
                {
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(false);
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(true);
                    // Long two-button layout, in which LongContent's SelectPanel replaces its
                    // Panel.
                    transform.Find("LongContent/Panel").gameObject.SetActive(false);
                    transform.Find("LongContent/SelectPanel").gameObject.SetActive(true);
                    Transform longContent = transform.Find("LongContent");
                    if (!string.IsNullOrEmpty(title))
                    {
                        longContent.Find("Title").GetComponent<Text>().text = title;
                    }
                    if (!string.IsNullOrEmpty(info))
                    {
                        longContent.Find("ContentTextRect/ContentText").GetComponent<Text>().text = info;
                    }
                    if (!string.IsNullOrEmpty(okBtn))
                    {
                        longContent.Find("SelectPanel/OKButton/Text").GetComponent<Text>().text = okBtn;
                    }
                    if (!string.IsNullOrEmpty(cancleBtn))
                    {
                        longContent.Find("SelectPanel/CancelButton/Text").GetComponent<Text>().text = cancleBtn;
                    }
                    if (action != null)
                    {
                        longContent.Find("SelectPanel/OKButton").GetComponent<Button>().onClick.AddListener(delegate { action(); });
                    }
                    if (cancle != null)
                    {
                        longContent.Find("SelectPanel/CancelButton").GetComponent<Button>().onClick.AddListener(delegate { cancle(); });
                    }
                }
            }
            else if (promptType == COMMON.PromptType.MultiSelect)
            {
                // MultiSelect layout: args[1] is the option list, args[2] the initially selected
                // row, args[3] an OK action that takes the chosen index, args[4] the cancel
                // action, args[5] the title, args[6] the cancel label, args[7] the OK label and
                // args[8] the target ID. This branch does not reset the CanvasGroup alpha.
                if ((int)args[8] != ID)
                {
                    return;
                }
                List<string> selectInfoList = (List<string>)args[1];
                int row = (int)args[2];
                Action<int> okAction = (Action<int>)args[3];
                Action cancelAction = (Action)args[4];
                string title = (string)args[5];
                string cancleBtn = (string)args[6];
                string okBtn = (string)args[7];

                // Only MultiSelect is shown. BackGroundCopy itself keeps its current active state
                // while both of its panels are hidden.
                transform.Find("BackGround").gameObject.SetActive(false);
                transform.Find("BackGroundCopy/Panel").gameObject.SetActive(false);
                transform.Find("BackGroundCopy/SelectPanel").gameObject.SetActive(false);
                transform.Find("MultiSelect").gameObject.SetActive(true);
                transform.Find("LongContent").gameObject.SetActive(false);

                // 生成所需条目
                Transform content = transform.Find("MultiSelect/Scroll View/Viewport/Content");
                // The Cell template is cloned once per option into the same Content. The clones
                // are named Cell0, Cell1 and so on, which lets the OK handler find them by index.
                GameObject model = content.Find("Cell").gameObject;

                for (int i = 0; i < selectInfoList.Count; i++)
                {
                    GameObject go = GameObject.Instantiate(model, content);
                    go.SetActive(true);
                    go.transform.Find("Text").GetComponent<Text>().text = selectInfoList[i];
                    go.name = "Cell" + i;
                    // Only the cell at index row starts on. If row is negative or not below the
                    // list count, every cell starts off.
                    if (i != row)
                    {
                        go.GetComponent<Toggle>().isOn = false;
                        go.transform.Find("Selected").gameObject.SetActive(false);
                    }
                    else
                    {
                        go.GetComponent<Toggle>().isOn = true;
                        go.transform.Find("Selected").gameObject.SetActive(true);
                    }

                    // Keeps the Selected child's visibility in step with later toggle changes.
                    // Because go is a new local on each iteration, each closure refers to its own
                    // cell.
                    go.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
                     {
                         go.transform.Find("Selected").gameObject.SetActive(value);
                     });
                }

                transform.Find("MultiSelect/Title").GetComponent<Text>().text = title;
                transform.Find("MultiSelect/SelectPanel/OKButton/Text").GetComponent<Text>().text = okBtn;

                transform.Find("MultiSelect/SelectPanel/CancelButton/Text").GetComponent<Text>().text = cancleBtn;

                transform.Find("MultiSelect/SelectPanel/OKButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    for (int i = 0; i < selectInfoList.Count; i++)
                    {
                        //遍历条目
                        if (content.Find("Cell" + i).GetComponent<Toggle>().isOn)
                        {
                            // Cells are scanned in index order and the first one that is on is
                            // reported, after which the loop stops. If no cell is on, or okAction
                            // is null, nothing is called.
                            if (okAction != null)
                            {
                                okAction(i);
                                break;
                            }
                        }
                    }
                });

                transform.Find("MultiSelect/SelectPanel/CancelButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (cancelAction != null)
                    {
                        cancelAction();
                    }
                });
                //根据总数设置初始显示

                float count = selectInfoList.Count;
                // Traced for 10 options: max = 6*100 + 5*12 + 38 = 698. Row 0 gives 0, rows 7 to 9
                // (row >= count - 3) give 698, and row 5 gives 5*100 + 4*12 + 2 = 550. With four
                // or fewer options the offset is always 0.
                float max = (count - 4) * 100 + (count - 5) * 12 + 38;
                float move = 0;
                if (row == 0 || count <= 4)
                {
                    move = 0;
                }
                else if (row >= count - 3)
                {
                    move = max;
                }
                else
                {
                    move = row * 100 + (row - 1) * 12 + 2;
                }
                var rtf = content.GetComponent<RectTransform>();
                var pos = rtf.anchoredPosition;
                // Only the vertical anchored position of Content changes; x is kept.
                rtf.anchoredPosition = new Vector2(pos.x, move);
            }
        }

        /// <summary>
        /// Measures the message as a single line. RequestCharactersInTexture runs first so that
        /// GetCharacterInfo can find each glyph at the content Text's size and style, and then the
        /// advances are summed. For example, three glyphs with advances 10, 11 and 9 give 30. Every
        /// character counts, including any markup, and wrapping is ignored.
        /// </summary>
        private int CalculateLengthOfText(string message)
        {
            int totalLength = 0;
            Text t1 = transform.Find("BackGround/ContentText").GetComponent<Text>();
            Font myFont = t1.font;
            myFont.RequestCharactersInTexture(message, t1.fontSize, t1.fontStyle);
            CharacterInfo characterInfo = new CharacterInfo();

            char[] arr = message.ToCharArray();

            foreach (char c in arr)
            {
                myFont.GetCharacterInfo(c, out characterInfo, t1.fontSize);
                totalLength += characterInfo.advance;
            }
            Debug.Log("CalculateLengthOfText---->:totalLength:" + totalLength);
            return totalLength;
        }

        private void OnCreateUIView(params object[] args)
        {
            // Any UI view opening moves this dialog's parent to the last sibling. In Unity UI that
            // draws it above its earlier siblings. The null checks cover a dialog that has no
            // parent.
            if (transform != null && transform.parent != null)
            {
                transform.parent.SetAsLastSibling();
            }
        }

        private void OnLogicStateChange(params object[] args)
        {
            // Any logic state entry closes the prompt through COMMON.InfoShow, regardless of this
            // dialog's ID.
            COMMON.InfoShow.ClosePrompt();
        }
    }
}
