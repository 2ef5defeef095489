/*
 * Shows saved block and Python projects as two scrolling button lists, each button cloned from a
 * hidden template, with a top switch choosing the visible list and recording it in
 * CurrentCodePageType. Lists are built in Start and later refreshed in place, reusing buttons,
 * hiding surplus ones and cloning new ones. A row click opens the project for editing; its edit
 * button stores it in EditingProject, which the rename and delete alerts then act on. A DSP path
 * event switches to the incoming project's list, scrolls it to the top and flashes its first
 * button.
 */
using System;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using Module.LAB.Virtual;
using UnityEngine;
using UnityEngine.UI;

namespace Module.LAB.View
{
    public class LABListPanel : MonoBehaviour
    {
        /// <summary>
        /// Hidden template rows; every list button is a clone placed under the same Content parent
        /// as its template.
        /// </summary>
        private Button blockSampleBtn;
        private Button pyCodeSampleBtn;

        private GameObject editPanel;
        private GameObject deleteAlert;
        private GameObject renameAlert;

        /// <summary>
        /// Button i shows project i of BlockProjects or PythonProjects; filled in CreateLists, and
        /// buttons are only hidden, never destroyed, when their projects go away.
        /// </summary>
        private List<Button> BlockButtons;
        private List<Button> PyCodeButtons;

        /// <summary>
        /// Project chosen through a row's edit button; the rename and delete handlers act on it.
        /// </summary>
        private BRIRERELScratchProject EditingProject;

        private void Awake()
        {
            InitUI();
        }

        private void Start()
        {
            // Runs in Start so that InitUI in Awake has already found the templates it clones; the
            // events are dropped only in OnDestroy, so refreshes also happen while the panel is
            // inactive.
            CreateLists();
            COMMON.EventMachine.Register(LABEventID.Event_UpdateScratch, OnUpdateSkillUI);
            COMMON.EventMachine.Register(DspReceiverEvent.GetDspPath, OnGetDSPPath);
        }

        private void OnDestroy()
        {
            COMMON.EventMachine.Unregister(LABEventID.Event_UpdateScratch, OnUpdateSkillUI);
            COMMON.EventMachine.Unregister(DspReceiverEvent.GetDspPath, OnGetDSPPath);
        }

        private void InitUI()
        {
            blockSampleBtn = transform.Find("BlockListPanel/BlockScrollView/Viewport/Content/ButtonSample").GetComponent<Button>();
            pyCodeSampleBtn = transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content/ButtonSample").GetComponent<Button>();
            blockSampleBtn.gameObject.SetActive(false);
            pyCodeSampleBtn.gameObject.SetActive(false);

            editPanel = transform.Find("Alerts/EditPanel").gameObject;
            deleteAlert = transform.Find("Alerts/DeleteAlert").gameObject;
            renameAlert = transform.Find("Alerts/RenameAlert").gameObject;

            // Switch on means the block list; the listener below keeps both panels and
            // CurrentCodePageType in step with the switch.
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().SetIsOnImmediately(true);
            transform.Find("BlockListPanel").gameObject.SetActive(true);
            transform.Find("PyCodeListPanel").gameObject.SetActive(false);
            // switch button
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().onToggle.RemoveAllListeners();
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().onToggle.AddListener((arg0 => {
                transform.Find("BlockListPanel").gameObject.SetActive(arg0);
                transform.Find("PyCodeListPanel").gameObject.SetActive(!arg0);
                U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType = arg0
                    ? DspCodeType.Block
                    : DspCodeType.Python;
            }));
            editPanel.transform.Find("Content/Share").gameObject.SetActive(false);
        }

        private void OnEditButtonClick(BRIRERELScratchProject project)
        {
            editPanel.SetActive(true);
            EditingProject = project;
        }

        #region Edit

        public void OnSkillButtonClick()
        {
        }

        #region 重命名回调

        /// <summary>
        /// Prefills the rename field with the current title and installs the length check.
        /// </summary>
        public void OnRenameButtonClick()
        {
            editPanel.SetActive(false);
            renameAlert.SetActive(true);
            var input = renameAlert.transform.Find("Content/Name").GetComponent<InputField>();
            input.ActivateInputField();
            input.text = EditingProject.Title;
            input.onValidateInput = OnValidateNameInput;
        }

        //重命名技能
        public void OnReNameSkill(bool confirm)
        {
            if (confirm == false)
            {
                renameAlert.SetActive(false);
                return;
            }

            // Reads the displayed Text child of the field; an empty title leaves the alert open
            // and changes nothing.
            var title = renameAlert.transform.Find("Content/Name/Text").GetComponent<Text>().text;
            if(title == null || title.Length == 0)
            {
                return;
            }
            renameAlert.gameObject.SetActive(false);
            if (EditingProject != null)
            {
                // The old file is deleted while Title still holds the old name, then the project
                // is saved under the new one.
                BRIRERELLabManager.Instance.DeleteProjectFile(EditingProject);
                EditingProject.Title = title;
                BRIRERELLabManager.Instance.SaveProject(EditingProject);
                // The list is redrawn only when the project is still in ScratchProjects; -1 asks
                // for a full refresh of the current page.
                if (BRIRERELLabManager.Instance.ScratchProjects.IndexOf(EditingProject) != -1)
                {
                    OnUpdateSkillUI(-1);
                }
            }
        }

        #endregion

        public void OnShareSkillButtonClick()
        {
        }

        /// <summary>
        /// Caps a name at a weight of 20, counting characters that take 3 bytes in UTF-8 as 2 and
        /// single-byte ones as 1: the bytes beyond one per character, halved, give the 3-byte
        /// count. For "ab" plus one 3-byte character, 5 bytes and length 3 give (5-3)/2 = 1, others
        /// 5-3 = 2, weight 2+2 = 4. Returning '\0' makes the InputField drop the typed character.
        /// </summary>
        private char OnValidateNameInput(string text, int charIndex, char addedChar)
        {
            string sumText = text + addedChar;
            int byteCount = global::System.Text.Encoding.UTF8.GetBytes(sumText).Length;
            int chineseCount = (byteCount - sumText.Length) / 2;

            int otherCount = byteCount - chineseCount * 3;
            int sum = chineseCount * 2 + otherCount;

            if (sum > 20)
            {
                return '\0';
            }
            return addedChar;
        }

        #region 删除回调

        public void OnDeleteButtonClick()
        {
            editPanel.SetActive(false);
            deleteAlert.SetActive(true);
        }

        public void OnDeleteSkill(bool delete)
        {
            deleteAlert.SetActive(false);
            // Event_DeleteScratch goes out with GuidNum and Sign before the manager deletes the
            // project, then the list is redrawn.
            if (delete && EditingProject != null)
            {
                string sign = EditingProject.Sign;
                EventMachine.SendEvent(LABEventID.Event_DeleteScratch, EditingProject.GuidNum, sign);
                BRIRERELLabManager.Instance.DeleteProject(EditingProject);
                OnUpdateSkillUI(-1);
            }
        }
        #endregion

        public void OnBackgroundClick()
        {
            editPanel.SetActive(false);
            renameAlert.SetActive(false);
            deleteAlert.SetActive(false);
        }
        #endregion

        public void OnNewProjectButtonClick()
        {
            // The editor is opened with no current project; a row click sets one instead.
            BRIRERELLabManager.Instance.CurrentEditingProject = null;
            EventMachine.SendEvent(LABEventID.Event_OpenBlock);
        }

        private void OnUpdateSkillUI(params object[] args)
        {
            // args[0] is the row index to redraw, or -1 for a full refresh; an optional true in
            // args[1] fully refreshes both lists whatever page is shown, otherwise only the list
            // matching CurrentCodePageType is touched.
            int updateIndex = (int)args[0];

            bool isShow = false;
            if(args.Length > 1)
            {
				isShow = (bool)args[1];
			}
            
            if (isShow)
            {
                UpdateSkillUIScratch(-1);
                UpdateSkillUIPython(-1);
                return;
            }

            if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Block)
            {
                UpdateSkillUIScratch(updateIndex);
            }
            else if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Python)
            {
                UpdateSkillUIPython(updateIndex);
            }
        }

        /// <summary>
        /// Three cases: a valid index redraws just that row; with more buttons than projects, rows
        /// are rebound in order and the extras hidden; otherwise existing buttons are rebound and
        /// missing ones cloned. For example 5 buttons and 3 projects hide buttons 3 and 4, while 2
        /// buttons and 4 projects reuse 0-1 and clone 2-3.
        /// </summary>
        private void UpdateSkillUIScratch(int updateIndex)
        {
            var projects = BRIRERELLabManager.Instance.BlockProjects;
            if (updateIndex >= 0 && updateIndex < BlockButtons.Count && updateIndex < projects.Count)
            {
                var project = projects[updateIndex];
                var button = BlockButtons[updateIndex];
                UpdateButtonWithProject(button, project);
                return;
            }

            if (BlockButtons.Count > projects.Count)
            {
                for (int i = 0; i < BlockButtons.Count; i++)
                {
                    var button = BlockButtons[i];
                    if (i < projects.Count)
                    {
                        var project = projects[i];
                        UpdateButtonWithProject(button, project);
                        button.gameObject.SetActive(true);
                    }
                    else
                    {
                        button.gameObject.SetActive(false);
                    }
                }

                return;
            }
            
            // Equal counts also land here and only rebind the existing buttons.
            for (int i = 0; i < projects.Count; i++)
            {
                var project = projects[i];
                Button newButton;
                if (i < BlockButtons.Count)
                {
                    newButton = BlockButtons[i];
                    UpdateButtonWithProject(newButton, project);
                    newButton.gameObject.SetActive(true);
                }
                else
                {
                    newButton = UnityEngine.Object.Instantiate(blockSampleBtn.gameObject, blockSampleBtn.transform.parent).GetComponent<Button>();
                    UpdateButtonWithProject(newButton, project);
                    newButton.gameObject.SetActive(true);
                    BlockButtons.Add(newButton);
                }
            }
        }
        
        /// <summary>
        /// Same three cases as UpdateSkillUIScratch, applied to PythonProjects and PyCodeButtons.
        /// </summary>
        private void UpdateSkillUIPython(int updateIndex)
        {
            var projects = BRIRERELLabManager.Instance.PythonProjects;
            if (updateIndex >= 0 && updateIndex < PyCodeButtons.Count && updateIndex < projects.Count)
            {
                var project = projects[updateIndex];
                var button = PyCodeButtons[updateIndex];
                UpdateButtonWithProject(button, project);
                return;
            }

            if (PyCodeButtons.Count > projects.Count)
            {
                for (int i = 0; i < PyCodeButtons.Count; i++)
                {
                    var button = PyCodeButtons[i];
                    if (i < projects.Count)
                    {
                        var project = projects[i];
                        UpdateButtonWithProject(button, project);
                        button.gameObject.SetActive(true);
                    }
                    else
                    {
                        button.gameObject.SetActive(false);
                    }
                }

                return;
            }
            
            for (int i = 0; i < projects.Count; i++)
            {
                var project = projects[i];
                Button newButton;
                if (i < PyCodeButtons.Count)
                {
                    newButton = PyCodeButtons[i];
                    UpdateButtonWithProject(newButton, project);
                    newButton.gameObject.SetActive(true);
                }
                else
                {
                    newButton = UnityEngine.Object.Instantiate(pyCodeSampleBtn.gameObject, pyCodeSampleBtn.transform.parent).GetComponent<Button>();
                    UpdateButtonWithProject(newButton, project);
                    newButton.gameObject.SetActive(true);
                    PyCodeButtons.Add(newButton);
                }
            }
        }

        /// <summary>
        /// Creates one visible clone per project for each list in the manager's order, so button
        /// index matches project index for the partial refreshes.
        /// </summary>
        private void CreateLists()
        {
            BlockButtons = new List<Button>();
            var projects = BRIRERELLabManager.Instance.BlockProjects;
            foreach (var project in projects)
            {
                var newButton = UnityEngine.Object.Instantiate(blockSampleBtn.gameObject, blockSampleBtn.transform.parent).GetComponent<Button>();
                UpdateButtonWithProject(newButton, project);
                newButton.gameObject.SetActive(true);
                BlockButtons.Add(newButton);
            }

            PyCodeButtons = new List<Button>();
            projects = BRIRERELLabManager.Instance.PythonProjects;
            foreach (var project in projects)
            {
                var newButton = UnityEngine.Object.Instantiate(pyCodeSampleBtn.gameObject, pyCodeSampleBtn.transform.parent).GetComponent<Button>();
                UpdateButtonWithProject(newButton, project);
                newButton.gameObject.SetActive(true);
                PyCodeButtons.Add(newButton);
            }
            
            UnityEngine.Debug.Log($"lab:----->BlockProjects Count:{BRIRERELLabManager.Instance.BlockProjects.Count}");
            UnityEngine.Debug.Log($"lab:----->PythonProjects Count:{BRIRERELLabManager.Instance.PythonProjects.Count}");
        }

        /// <summary>
        /// Fills the title, creation date and a fixed upload label, and shows the skill label when
        /// any SkillProjects entry has the same GuidNum.
        /// </summary>
        private void UpdateButtonWithProject(Button button, BRIRERELScratchProject project)
        {
            button.transform.Find("Background/Title").GetComponent<Text>().text = project.Title;
            button.transform.Find("Background/Time").GetComponent<Text>().text = project.CreatDate;
            button.transform.Find("Background/Upload").GetComponent<Text>().text = "未上传";
            var skillText = button.transform.Find("Background/Type").GetComponent<Text>();
            var isSkill = false;
            foreach (var i in BRIRERELLabManager.Instance.SkillProjects.Values)
            {
                if (i.GuidNum == project.GuidNum)
                {
                    isSkill = true;
                    break;
                }
            }

            if (isSkill)
            {
                skillText.text = "技能";
            }
            else
            {
                skillText.text = "";
            }

            // Rows are reused across refreshes, so old listeners are removed first; otherwise one
            // click would also open the project previously bound to the row.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                BRIRERELLabManager.Instance.CurrentEditingProject = project;
                EventMachine.SendEvent(LABEventID.Event_OpenBlock);
            });
            // The edit button is rebound the same way, so EditingProject always becomes this row's
            // current project.
            var editBtn = button.transform.Find("Background/EditBtn").GetComponent<Button>();
            editBtn.onClick.RemoveAllListeners();
            editBtn.onClick.AddListener(() =>
            {
                OnEditButtonClick(project);
            });
        }

        private void OnGetDSPPath(params object[] args)
        {
            // args[0] is the incoming project and its CodeType chooses the list; that list is
            // fully refreshed and its first button is the one flashed.
            Button newButton;
            Color oldColor;
            if (((BRIRERELScratchProject)args[0]).CodeType == DspCodeType.Block)
            {
                UpdateSkillUIScratch(-1);
                newButton = BlockButtons[0];
                oldColor = blockSampleBtn.transform.Find("Background").GetComponent<Image>().color;
                // Switch and scroll changes happen only while the panel is active in the
                // hierarchy; the flash below runs either way.
                if (gameObject.activeInHierarchy)
                {
                    //单边 PyCodeBtn
                    if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Python) 
                    {
                        // When the other page is current, flipping isOn moves the switch toward
                        // this project's list.
                        var isOn = transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn;
                        transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn = !isOn;
                    }

                    // Only y is zeroed, scrolling the content to the top while keeping its x
                    // position.
                    var pos = (Vector3)transform.Find("BlockListPanel/BlockScrollView/Viewport/Content")
                        .GetComponent<RectTransform>().anchoredPosition;
                    pos.y = 0;
                    transform.Find("BlockListPanel/BlockScrollView/Viewport/Content").GetComponent<RectTransform>()
                        .anchoredPosition = (Vector2)pos;
                }
            }
            else
            {
                UpdateSkillUIPython(-1);
                newButton = PyCodeButtons[0];
                oldColor = pyCodeSampleBtn.transform.Find("Background").GetComponent<Image>().color;
                if (gameObject.activeInHierarchy)
                {
                    //单边 BlockBtn
                    if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Block)
                    {
                        var isOn = transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn;
                        transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn = !isOn;
                    }

                    var pos = (Vector3)transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content")
                        .GetComponent<RectTransform>().anchoredPosition;
                    pos.y = 0;
                    transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content").GetComponent<RectTransform>()
                        .anchoredPosition = (Vector2)pos;
                }
            }

            // The flash colour is the template background with HSV value doubled, e.g. v 0.4
            // becomes 0.8; using the template rather than the button means an interrupted flash
            // still returns to the normal colour.
            Color.RGBToHSV(oldColor, out float h, out float s, out float v);
            var newColor = Color.HSVToRGB(h, s, v * 2.0f);
            // Stops any running tween on the image, so repeated events restart the flash instead
            // of overlapping; it fades in over 1 s and back over 0.8 s.
            newButton.transform.Find("Background").GetComponent<Image>().DOKill();
            newButton.transform.Find("Background").GetComponent<Image>().DOColor(newColor, 1f).OnComplete(() =>
            {
                newButton.transform.Find("Background").GetComponent<Image>().DOColor(oldColor, 0.8f);
            });
        }

        /// <summary>
        /// Resets both scroll positions, returns the switch and page type to the block list, then
        /// hides the parent object.
        /// </summary>
        public void OnBackToEntrancePanelButtonClick()
        {
            transform.Find("BlockListPanel/BlockScrollView/Viewport/Content").GetComponent<RectTransform>()
                .anchoredPosition = Vector2.zero;
            transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content").GetComponent<RectTransform>()
                .anchoredPosition = Vector2.zero;
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().SetIsOnImmediately(true);
            transform.Find("BlockListPanel").gameObject.SetActive(true);
            transform.Find("PyCodeListPanel").gameObject.SetActive(false);
            U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType = DspCodeType.Block;
            transform.parent.gameObject.SetActive(false);
        }
    }
}
