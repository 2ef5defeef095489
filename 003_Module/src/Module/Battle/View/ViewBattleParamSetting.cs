/*
 * Edits the battle parameters in a panel of sliders and toggles. Each time the panel is enabled,
 * the configuration is reloaded from XML, a new BattleParamEntity is created and the controls are
 * filled from it. The slider and toggle handlers then write straight into that entity. OK saves
 * the entity, closes the panel and sends its serialized data with UI2SyncBattleParamData. Cancel
 * only closes, and because the entity is rebuilt on the next enable, unsaved edits are dropped.
 */
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    /// <summary>
    /// 战场参数设置界面
    /// </summary>
    public class ViewBattleParamSetting : MonoBehaviour
    {
        /// <summary>
        /// 当前的参数项
        /// </summary>
        private COMMON.BattleParamEntity currParamEntity = null;

        private bool isHost = false;

        #region 初始化
        void Awake()
        {

        }
        /// <summary>
        /// Runs in OnEnable, so the view is refilled every time the panel is shown. The reload
        /// comes first, so the new entity and the controls are built after it.
        /// </summary>
        private void OnEnable()
        {
            ConfigurationManager.LoadBattleParamConfigurationFromXml();
            currParamEntity = new COMMON.BattleParamEntity();
            InitBattleParamView();
        }
        void Start()
        {

        }

        private void OnDestroy()
        {

        }
        #endregion

        #region 按钮事件
        /// <summary>
        /// 一键复位按钮点击
        /// </summary>
        public void OnReSetButtonClick()
        {
            ReSetBattleParam();
        }

        public void OnCancelButtonClick()
        {
            // Scrolls the content back to the top (anchored y of 0) before hiding, so the next
            // open starts at the first item.
            RectTransform rectTransform = transform.Find("Background/AdvancedView/Viewport/Content").GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0);
            gameObject.SetActive(false);
        }

        public void OnOkButtonClick()
        {
            // The data sent below is read after the panel closes; OnCancelButtonClick does not
            // touch currParamEntity, so the entity still holds the edits.
            SaveBattleParamToFile();
            OnCancelButtonClick();
            EventMachine.SendEvent(BattleParamEventID.UI2SyncBattleParamData, currParamEntity.GetSeriData());
        }

        #endregion

        #region  滑块修改事件
        /// <summary>
        /// 随机技能CD
        /// </summary>
        /// <param name="value"></param>
        public void OnSetRadomSkillCd(float value)
        {
            // Float parameters store the slider value unchanged.
            currParamEntity.RadomSkillCd = value;
        }
        /// <summary>
        /// 眩晕时间
        /// </summary>
        /// <param name="value"></param>
        public void OnSetVertigoTime(float value)
        {
            currParamEntity.VertigoTime = value;
        }
        /// <summary>
        /// 致盲时间
        /// </summary>
        /// <param name="value"></param>
        public void OnSetBlindnessTime(float value)
        {
            currParamEntity.BlindnessTime = value;
        }
        /// <summary>
        /// 加速时间
        /// </summary>
        /// <param name="value"></param>
        public void OnSetSpeedUpTime(float value)
        {
            currParamEntity.SpeedUpTime = value;
        }
        /// <summary>
        /// 无敌时间
        /// </summary>
        /// <param name="value"></param>
        public void OnSetInvincibleTime(float value)
        {
            currParamEntity.InvincibleTime = value;
        }
        /// <summary>
        /// 死亡复活时间
        /// </summary>
        /// <param name="value"></param>
        public void OnSetDeadToInjured(float value)
        {
            currParamEntity.DeadToInjured = value;
        }
        /// <summary>
        /// 复活无敌时间
        /// </summary>
        /// <param name="value"></param>
        public void OnSetReviveGodTime(float value)
        {
            currParamEntity.ReviveGodTime = value;
        }
        /// <summary>
        /// 子弹速度
        /// </summary>
        /// <param name="value"></param>
        public void OnSetGunSpeed(float value)
        {
            // Integer parameters take the slider value truncated toward zero; for example, 7.8
            // becomes 7.
            currParamEntity.GunSpeed = (int)value;
        }
        /// <summary>
        /// 混战子弹速度
        /// </summary>
        /// <param name="value"></param>
        public void OnSetChaosModeSpeed(float value)
        {
            currParamEntity.ChaosModeSpeed = (int)value;
        }
        /// <summary>
        /// 击杀得分
        /// </summary>
        /// <param name="value"></param>
        public void OnSetKillScore(float value)
        {
            currParamEntity.KillScore = (int)value;
        }
        /// <summary>
        /// 击中得分
        /// </summary>
        /// <param name="value"></param>
        public void OnSetHitScore(float value)
        {
            currParamEntity.HitScore = (int)value;
        }
        /// <summary>
        /// 死亡得分
        /// </summary>
        /// <param name="value"></param>
        public void OnSetDeadScore(float value)
        {
            currParamEntity.DeadScore = (int)value;
        }
        /// <summary>
        /// 开火热力值
        /// </summary>
        /// <param name="value"></param>
        public void OnSetOverheatIncrease(float value)
        {
            currParamEntity.OverheatIncrease = (int)value;
        }
        /// <summary>
        /// 过热冷却
        /// </summary>
        /// <param name="value"></param>
        public void OnSetOverheatCool1(float value)
        {
            currParamEntity.OverheatCool1 = (int)value;
        }
        /// <summary>
        /// 自然冷却
        /// </summary>
        /// <param name="value"></param>
        public void OnSetOverheatCool2(float value)
        {
            currParamEntity.OverheatCool2 = (int)value;
        }
        #endregion

        #region 复选框事件
        /// <summary>
        /// 眩晕启用
        /// </summary>
        /// <param name="value"></param>
        public void OnSetVertigoEnable(bool value)
        {
            // Toggles are stored as 1 for on and 0 for off. InitBattleParamView reads them back
            // with == 1, so any other stored number shows as off.
            currParamEntity.VertigoEnable = value == true ? 1 : 0;
        }
        /// <summary>
        /// 致盲启用
        /// </summary>
        /// <param name="value"></param>
        public void OnSetBlindnessEnable(bool value)
        {
            currParamEntity.BlindnessEnable = value == true ? 1 : 0;
        }
        /// <summary>
        /// 加速启用
        /// </summary>
        /// <param name="value"></param>
        public void OnSetSpeedUpEnable(bool value)
        {
            currParamEntity.SpeedUpEnable = value == true ? 1 : 0;
        }

        /// <summary>
        /// 无敌启用
        /// </summary>
        /// <param name="value"></param>
        public void OnSetInvincibleEnable(bool value)
        {
            currParamEntity.InvincibleEnable = value == true ? 1 : 0;
        }

        #endregion

        private void OnReFreshUI(params object[] args)
        {

        }
        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitBattleParamView()
        {
            // Each control is found by its path under Background/AdvancedView/Viewport/Content. If
            // a child is renamed, Find returns null and the assignment throws.
            Transform content = transform.Find("Background/AdvancedView/Viewport/Content");
            //技能CD
            content.Find("RadomSkillCd/Slider").GetComponent<Slider>().value = (float)currParamEntity.RadomSkillCd;

            // Unity's Slider clamps an assigned value to its min and max. Assigning a different
            // value to Slider.value or Toggle.isOn raises the control's change event, so handlers
            // wired to these controls may run here and write the clamped value back into the
            // entity.
            content.Find("VertigoTime/Slider").GetComponent<Slider>().value = (float)currParamEntity.VertigoTime;

            content.Find("BlindnessTime/Slider").GetComponent<Slider>().value = (float)currParamEntity.BlindnessTime;

            content.Find("SpeedUpTime/Slider").GetComponent<Slider>().value = (float)currParamEntity.SpeedUpTime;
            content.Find("InvincibleTime/Slider").GetComponent<Slider>().value = (float)currParamEntity.InvincibleTime;
            content.Find("DeadToInjured/Slider").GetComponent<Slider>().value = (float)currParamEntity.DeadToInjured;
            content.Find("ReviveGodTime/Slider").GetComponent<Slider>().value = (float)currParamEntity.ReviveGodTime;
            //系统设置
            content.Find("GunSpeed/Slider").GetComponent<Slider>().value = currParamEntity.GunSpeed;
            content.Find("ChaosModeSpeed/Slider").GetComponent<Slider>().value = currParamEntity.ChaosModeSpeed;
            //积分　设置
            content.Find("KillScore/Slider").GetComponent<Slider>().value = currParamEntity.KillScore;
            content.Find("HitScore/Slider").GetComponent<Slider>().value = currParamEntity.HitScore;
            content.Find("DeadScore/Slider").GetComponent<Slider>().value = currParamEntity.DeadScore;
            //热量
            content.Find("OverheatIncrease/Slider").GetComponent<Slider>().value = currParamEntity.OverheatIncrease;
            content.Find("OverheatCool1/Slider").GetComponent<Slider>().value = currParamEntity.OverheatCool1;
            content.Find("OverheatCool2/Slider").GetComponent<Slider>().value = currParamEntity.OverheatCool2;
            //技能目录
            content.Find("SkillsControl/Skills/VertigoEnableToggle").GetComponent<Toggle>().isOn = currParamEntity.VertigoEnable == 1;
            content.Find("SkillsControl/Skills/BlindnessEnableToggle").GetComponent<Toggle>().isOn = currParamEntity.BlindnessEnable == 1;
            content.Find("SkillsControl/Skills/SpeedUpEnableToggle").GetComponent<Toggle>().isOn = currParamEntity.SpeedUpEnable == 1;
            content.Find("SkillsControl/Skills/InvincibleEnableToggle").GetComponent<Toggle>().isOn = currParamEntity.InvincibleEnable == 1;
        }

        /// <summary>
        /// 重置战场参数设置
        /// </summary>
        private void ReSetBattleParam()
        {
            // The configuration is reset before the new entity is created, so the entity and the
            // controls are built after the reset; this method does not itself save anything.
            ConfigurationManager.ResetBattleParamConfiguration();
            currParamEntity = new COMMON.BattleParamEntity();
            InitBattleParamView();
        }

        /// <summary>
        /// 保存战场参数设置到文件中
        /// </summary>
        private void SaveBattleParamToFile()
        {
            // Private and called only from OnOkButtonClick, so a Reset is kept only if OK is
            // pressed afterwards.
            currParamEntity.SaveToCacheAndFile();
        }
    }
}
