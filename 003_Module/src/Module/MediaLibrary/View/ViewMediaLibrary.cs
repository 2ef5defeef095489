/*
 * The media library screen. It shows an overview of day groups and a detail pane for one item, and
 * has a top bar that switches into multi-select delete mode. Module state lives in the
 * MediaDataBase singleton: currentMedia for the detail pane, MulDelMedias for the selection and
 * isMulDeling for the mode. Button handlers confirm with a prompt and then send DeleteMediaUI
 * followed by DeleteMedia, the latter handled by the module's system, which deletes the files.
 * Event handlers registered in Awake are removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Net.Mime;
using COMMON;
using DG.Tweening;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Native;
using LOGIC;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.MediaLibrary.View
{
    /// <summary>
    /// 画面管理器
    /// </summary>
    public class ViewMediaLibrary : UIView
    {
        // 生命周期函数
        private void Awake()
        {
            // These four handlers are the only events the view listens to; OnDestroy removes the
            // same four.
            EventMachine.Register(MediaLibraryEvent.Event_DetailFullScreen, OnDetailFullScreen);
            EventMachine.Register(MediaLibraryEvent.Event_ShowDetail, OnShowDetail);
            EventMachine.Register(MediaLibraryEvent.Event_ShowMulDeleteUI, OnShowMulDelUI);
            EventMachine.Register(MediaLibraryEvent.Event_UpdateMulDelSelectNum, OnUpdateMulDelSelectnum);
            if (Singleton<MediaDataBase>.Instance.MediaEntities.Count <= 0)
            {
                transform.Find("OverView/Content/EmptyText").gameObject.SetActive(true);
            }
            // The vertical scroll gets one row per day group, not per file.
            transform.Find("OverView/Content/VerticalScroll").GetComponent<InitOnStart>().totalCount = Singleton<MediaDataBase>.Instance.MediaDayLists.Count;
            // The detail pane's share button gets a download icon, matching the system's
            // save-dialog behaviour; if the sprite is missing, only an error is logged.
            var spirte = Resources.Load<Sprite>("UIs/DownLoad");
            if (spirte != null)
            {
                transform.Find("Detail/TopBar/ShareButton").GetComponent<Image>().sprite = spirte;
            }
            else
            {
                Debug.LogError("ViewMediaLibrary: downSprite is null");
            }
        }
        
        
        // 生命周期函数
        private void Start()
        {
            // Scroll sensitivity is half the global default.
            transform.Find("OverView/Content/VerticalScroll").GetComponent<LoopVerticalScrollRect>().scrollSensitivity =
                GlobeValue.DefaultScrollSensitivity / 2;
        }

        // 生命周期函数
        private void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
            EventMachine.Unregister(MediaLibraryEvent.Event_DetailFullScreen, OnDetailFullScreen);
            EventMachine.Unregister(MediaLibraryEvent.Event_ShowDetail, OnShowDetail);
            EventMachine.Unregister(MediaLibraryEvent.Event_ShowMulDeleteUI, OnShowMulDelUI);
            EventMachine.Unregister(MediaLibraryEvent.Event_UpdateMulDelSelectNum, OnUpdateMulDelSelectnum);
        }

        // 显示细节
        private void OnShowDetail(params object[] args)
        {
            // Expects the MediaEntity in args[0] and an int index in args[1]; both are passed to
            // DragViewHandle.Show after its objects are activated.
            MediaEntity entity = (MediaEntity)args[0];
            int urlIndex = (int)args[1];
            transform.Find("Detail").gameObject.SetActive(true);
            transform.Find("Detail/DragView").gameObject.SetActive(true);
            transform.Find("Detail/DragView").GetComponent<DragViewHandle>().Show(entity, urlIndex);
        }
        
        // 显示多选删除UI
        private void OnShowMulDelUI(params object[] args)
        {
            // True swaps in the delete top bar, sets the mode flag and requests a count refresh.
            // False restores the normal bar but leaves the selection list untouched;
            // OnCancelMulDelButtonClick clears it.
            if ((bool)args[0])
            {
                transform.Find("OverView/TopBar").gameObject.SetActive(false);
                transform.Find("OverView/DelTopBar").gameObject.SetActive(true);
                Singleton<MediaDataBase>.Instance.isMulDeling = true;
                EventMachine.SendEvent(MediaLibraryEvent.Event_UpdateMulDelSelectNum);
            }
            else
            {
                transform.Find("OverView/TopBar").gameObject.SetActive(true);
                transform.Find("OverView/DelTopBar").gameObject.SetActive(false);
                Singleton<MediaDataBase>.Instance.isMulDeling = false;
            }
        }

        // 更新多选删除选中数量
        private void OnUpdateMulDelSelectnum(params object[] args)
        {
            int num = Singleton<MediaDataBase>.Instance.MulDelMedias.Count;
            // The localized text's XXX placeholder is replaced with the count; with 3 selected,
            // XXX becomes 3. The delete button is disabled while the count is 0.
            transform.Find("OverView/DelTopBar/DelButton/SelectNum").GetComponent<Text>().text =
                Languages.GetTextByKey("media_library_selected_num").Replace("XXX", (num).ToString());
            if (num > 0)
            {
                transform.Find("OverView/DelTopBar/DelButton").GetComponent<Button>().interactable = true;
            }
            else
            {
                transform.Find("OverView/DelTopBar/DelButton").GetComponent<Button>().interactable = false;
            }
        }
        
        // 返回主菜单按钮
        public void OnBackToMenuButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
        }

        // 返回媒体总览按钮
        public void OnBackToOverViewButtonClick()
        {
            // Clearing currentMedia means share and delete no longer refer to the closed item.
            Singleton<MediaDataBase>.Instance.currentMedia = null;
            transform.Find("Detail").gameObject.SetActive(false);
        }

        // 详情全屏切换
        private void OnDetailFullScreen(params object[] args)
        {
            // The FG object is shown for the 0.3-second bar animation and hidden again when it
            // completes.
            transform.Find("Detail/FG").gameObject.SetActive(true);
            var num = transform.Find("Detail/TopBar").GetComponent<RectTransform>().rect.height;
            if ((bool)args[0])
                transform.Find("Detail/TopBar").GetComponent<RectTransform>().DOAnchorPosY(num + 4f, 0.3f, false).OnComplete(() =>
                    {
                        transform.Find("Detail/FG").gameObject.SetActive(false);
                    });
            else
            {
                transform.Find("Detail/TopBar").GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f, false).OnComplete(() =>
                    {
                        transform.Find("Detail/FG").gameObject.SetActive(false);
                    });
            }
        }

        // 删除文件按钮
        public void OnDeleteFileButtonClick()
        {
            // The file is deleted only from the confirm callback.
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("media_library_popup_confirm_delete"), delegate()
                {
                    DeleteCurrentFile();
                }, null, null, "", Languages.GetTextByKey("media_library_delete"));
        }
        
        // 选择多选删除按钮
        public void OnSelectButtonClick()
        {
            EventMachine.SendEvent(MediaLibraryEvent.Event_ShowMulDeleteUI, true);
        }
        
        // 删除多个媒体文件
        public void OnMulDeleteButtonClick()
        {
            string text = "";
            // Two or more selected uses the plural prompt; one or zero uses the singular one.
            if (Singleton<MediaDataBase>.Instance.MulDelMedias.Count > 1)
            {
                text = Languages.GetTextByKey("media_library_popup_confirm_delete_mul").Replace("XXX", Singleton<MediaDataBase>.Instance.MulDelMedias.Count.ToString());
            }
            else
            {
                text = Languages.GetTextByKey("media_library_popup_confirm_delete_mul_one").Replace("XXX", Singleton<MediaDataBase>.Instance.MulDelMedias.Count.ToString());
            }
            InfoShow.ShowSelectPrompt(text, delegate()
                {
                    MulDeleteFiles();
                }, null, null, "", Languages.GetTextByKey("media_library_delete"));
        }
        
        // 取消删除多个媒体文件
        public void OnCancelMulDelButtonClick()
        {
            // Leaves delete mode, then clears the selection.
            EventMachine.SendEvent(MediaLibraryEvent.Event_ShowMulDeleteUI,false);
            Singleton<MediaDataBase>.Instance.MulDelMedias.Clear();  //清除选中列表
        }

        // 分享文件按钮
        public void OnShareButtonClick()
        {
            // Sends the item shown in the detail pane to the system's share handler.
            EventMachine.SendEvent(MediaLibraryEvent.Event_ShareMedia, Singleton<MediaDataBase>.Instance.currentMedia);
        }

        // 连接飞行器
        public void OnConnectRobot()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }
        
        
        // 删除多个文件
        private void MulDeleteFiles()
        {
            // This is the same list object as MulDelMedias, not a copy. Both events get it before
            // it is cleared at the end.
            List<MediaEntity> entities = Singleton<MediaDataBase>.Instance.MulDelMedias;
            EventMachine.SendEvent(MediaLibraryEvent.Event_DeleteMediaUI, entities);
            EventMachine.SendEvent(MediaLibraryEvent.Event_DeleteMedia, entities);
            // The empty check runs after both events, so it reflects whatever entries their
            // handlers removed from MediaEntities.
            if (Singleton<MediaDataBase>.Instance.MediaEntities.Count <= 0)
            {
                transform.Find("OverView/Content/EmptyText").gameObject.SetActive(true);
            }
            OnCancelMulDelButtonClick();
            Resources.UnloadUnusedAssets();
            Singleton<MediaDataBase>.Instance.MulDelMedias.Clear();  //清除选中列表
        }
        
        // 删除当前文件
        private void DeleteCurrentFile()
        {
            // Wraps the current item in a one-element list so both events take the same list shape
            // as the multi-delete.
            List<MediaEntity> entities = new List<MediaEntity>();
            entities.Add(Singleton<MediaDataBase>.Instance.currentMedia);
            EventMachine.SendEvent(MediaLibraryEvent.Event_DeleteMediaUI, entities);
            EventMachine.SendEvent(MediaLibraryEvent.Event_DeleteMedia, entities);
            if (Singleton<MediaDataBase>.Instance.MediaEntities.Count <= 0)
            {
                transform.Find("OverView/Content/EmptyText").gameObject.SetActive(true);
            }
            // Returning to the overview clears currentMedia, so it must run after the item has
            // been read and sent.
            OnBackToOverViewButtonClick();
            Resources.UnloadUnusedAssets();
        }
    }
}
