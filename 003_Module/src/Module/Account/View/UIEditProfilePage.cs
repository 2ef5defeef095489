/*
 * Lets the signed-in user edit their nickname, avatar and gender on a Unity UI page. On Awake it
 * caches child components by hierarchy path, fills them from AccountManager, and turns on the
 * avatar and gender toggles whose child index equals the stored id. Click handlers open the avatar
 * and gender sub-panels; on confirm, each panel reads the first toggle that is on and updates only
 * the on-page preview. Saving reads the same toggles again, checks the name and the network, sends
 * the profile update, and hides the page right after issuing the request.
 */
using System;
using Base.AppService;
using COMMON;
using BRIREREL.Base.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Account.View
{
    //编辑个人信息页面
    public class UIEditProfilePage : MonoBehaviour
    {
        private Image avatarImage;
        private InputField nickNameInputField;
        private Text genderText;

        /// <summary>
        /// Parents of the avatar and gender toggles. A child's index is used as the avatar id or
        /// gender id everywhere in this class, so reordering children changes the meaning of the
        /// ids.
        /// </summary>
        private Transform avatarsCellParentTran;
        private Transform gendersCellParentTran;

        void Awake()
        {
            // These paths are fixed strings. If the hierarchy is renamed, Find returns null and
            // the GetComponent call on it throws.
            avatarImage = transform.Find("Mask/MoveRoot/CellList/Avatar/Image").GetComponent<Image>();
            nickNameInputField = transform.Find("Mask/MoveRoot/CellList/NameInputField").GetComponent<InputField>();
            genderText = transform.Find("Mask/MoveRoot/CellList/SexCell/Text").GetComponent<Text>();

            avatarsCellParentTran = transform.Find("AvatarsGroup/Scroll View/Viewport/Content");
            gendersCellParentTran = transform.Find("SexToggleGroup/Scroll View/Viewport/Content");

            //设置数据
            var nickName = AccountManager.Instance.GetCurrentUserName();
            var avatarId = AccountManager.Instance.GetCurrentUserAvatarId();
            var sex = AccountManager.Instance.GetCurrentUserSex();

            nickNameInputField.text = nickName;

            // The sprite name comes from the id: an avatar id of 3 loads "UIs/head3". If no such
            // sprite exists, the image keeps whatever sprite it already had.
            Sprite sprite = Resources.Load<Sprite>("UIs/head" + avatarId);
            if (sprite != null)
            {
                avatarImage.sprite = sprite;
            }

            genderText.text = AccountManager.Instance.GetGenderTextInLanguage(AccountManager.Instance.GetCurrentUserSex());

            //确定头像选项
            if (avatarId >= 0 && avatarId < avatarsCellParentTran.childCount)
            {
                Transform tran = avatarsCellParentTran.GetChild(avatarId);
                if (tran != null)
                {
                    tran.GetComponent<Toggle>().isOn = true;
                }
            }

            if (sex >= 0 && sex < gendersCellParentTran.childCount)
            {
                Transform tran = gendersCellParentTran.GetChild(sex);
                if (tran != null)
                {
                    tran.GetComponent<Toggle>().isOn = true;
                }
            }
        }

        void Start()
        {

        }

        //编辑页面返回按钮按下
        public void OnBackButtonClick()
        {
            this.gameObject.SetActive(false);
        }

        //头像图片按下
        public void OnAvatarImageClick()
        {
            transform.Find("AvatarsGroup").gameObject.SetActive(true);
        }

        //性别文字按下
        public void OnGenderTextClick()
        {
            transform.Find("SexToggleGroup").gameObject.SetActive(true);
        }

        //保存修改按钮按下
        public void OnSaveButtonClick()
        {
            var nickName = nickNameInputField.text;
            // If no toggle is on, the avatar id stays 0. Otherwise the lowest-index toggle that is
            // on wins.
            var avatarId = 0;

            for (int i = 0; i < avatarsCellParentTran.childCount; i++)
            {
                var toggle = avatarsCellParentTran.GetChild(i).GetComponent<Toggle>();
                if (toggle.isOn)
                {
                    avatarId = i;
                    break;
                }
            }

            // If no gender toggle is on, the value falls back to index 2.
            var sex = 2;//CommonEnums.Gender.Unknown
            for (int i = 0; i < gendersCellParentTran.childCount; i++)
            {
                var toggle = gendersCellParentTran.GetChild(i).GetComponent<Toggle>();
                if (toggle.isOn)
                {
                    sex = i;
                    break;
                }
            }

            // Trimming comes before the empty check, so a name of only spaces such as "  " becomes
            // "" and is rejected.
            nickName = nickName.Trim();

            if (string.IsNullOrEmpty(nickName))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_name_none_toast"), ToastSheme.Warning);
                return;
            }

            if (!AccountManager.Instance.CheckNetwork())
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_nonetwork_toast"), ToastSheme.Error);
                return;
            }

            // The request carries only the nickname, country code and gender. The avatar id is not
            // sent; it is stored locally only after a success status.
            AppServiceAccountManager.updateProfile(new DalmeriaProfileModelTemp(null, null, nickName, null, null, null)
                {
                    country_code = BRIRERELCountryCodeManager.defaultManager().CountryCode,
                    gender = AccountManager.Instance.GetGenderStringById(sex)
                }, response =>
                {
                    // Status 0 means success, 2 means an invalid token, and any other status is
                    // reported as a failure.
                    if (response.status == 0)
                    {
                        AccountManager.Instance.SetSignAvatarId(avatarId);
                        Toast.MakeMessage(Languages.GetTextByKey("account_changeinfo_sucess_toast"), ToastSheme.Sucess);
                    }
                    else if (response.status == 2)//token失效
                    {
                        InfoShow.ShowPrompt(Languages.GetTextByKey("account_invaildtoken_popup_title"), () =>
                        {
                            // The prompt callback clears the stored account models before
                            // broadcasting the token-invalid event.
                            AccountManager.Instance.DeleteModelsInFileAndMemory();
                            EventMachine.SendEvent(CommonEventID.Event_Logic_TokenInvalid);
                        }, Languages.GetTextByKey("common_popup_title_tip"), "");
                    }
                    else
                    {
                        Toast.MakeMessage(Languages.GetTextByKey("account_changeinfo_fail_toast"), ToastSheme.Error);
                    }
                }, error =>
                {
                    //网络出现问题
                    Toast.MakeMessage(Languages.GetTextByKey("account_changeinfo_fail__neterror_toast"), ToastSheme.Error);
                });

            // The page is hidden as soon as the request is issued, whatever the outcome. The
            // response and error callbacks still show their toasts afterwards.
            this.gameObject.SetActive(false);
        }

        //确认选择头像
        public void OnAvatarsPanelConfirmButtonClick()
        {
            var avatarId = 0;

            for (int i = 0; i < avatarsCellParentTran.childCount; i++)
            {
                var toggle = avatarsCellParentTran.GetChild(i).GetComponent<Toggle>();
                if (toggle.isOn)
                {
                    avatarId = i;
                    break;
                }
            }

            // This changes only the preview. The selected id is read again and persisted by the
            // save handler.
            Sprite sprite = Resources.Load<Sprite>("UIs/head" + avatarId);
            if (sprite != null)
            {
                avatarImage.sprite = sprite;
            }

            transform.Find("AvatarsGroup").gameObject.SetActive(false);
        }

        //取消选择头像
        public void OnAvatarsPanelCancelButtonClick()
        {
            transform.Find("AvatarsGroup").gameObject.SetActive(false);
        }

        /// <summary>
        /// The bool argument is not read. The gender comes from the toggles, using the same
        /// first-on-wins scan with a default of 2 as the save handler.
        /// </summary>
        public void OnGenderPanelConfirmButtonClick(bool value)
        {
            //子对象的显示顺序，如果有变化需要改这里,0：CommonEnums.Gender.Male,1：CommonEnums.Gender.Female,2：CommonEnums.Gender.Unknown
            var sexIndex = 2;

            for (int i = 0; i < gendersCellParentTran.childCount; i++)
            {
                var toggle = gendersCellParentTran.GetChild(i).GetComponent<Toggle>();
                if (toggle.isOn)
                {
                    sexIndex = i;
                    break;
                }
            }

            // Only the displayed text changes here. The account's stored gender changes only when
            // the save request is sent.
            this.genderText.text = AccountManager.Instance.GetGenderTextInLanguage(sexIndex);
            transform.Find("SexToggleGroup").gameObject.SetActive(false);
        }

        //取消选择性别
        public void OnGenderPanelCancelButtonClick()
        {
            transform.Find("SexToggleGroup").gameObject.SetActive(false);
        }
    }
}
