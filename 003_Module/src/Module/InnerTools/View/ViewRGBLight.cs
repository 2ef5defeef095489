/*
 * Drives an RGB settings panel for robot lights. One row of three sliders picks a single colour
 * that is sent straight to the robot, and a second set edits the per-player robot and player UI
 * colours held in the shared GlobeValue arrays. Awake gets the controller and builds the UI,
 * wiring each slider and button to handlers that read all three channel sliders back, turn the
 * 0–255 values into a Color, refresh previews and, for robot colours, send the colour to the
 * controller. The six-entry colour arrays are indexed by the 1-based CurrentPlayerNum minus one.
 * Saving writes an appended readable log plus an overwritten comma list that reading parses back.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewRGBLight : UITool
    {

        /// <summary>
        /// Controller picked in Awake; every colour push to the robot and the initial light-colour
        /// pull go through it.
        /// </summary>
        private IControl mController;
        /// <summary>
        /// 1-based player selector driven by the PlayerNumNode slider; every array access subtracts
        /// one, so it must stay within 1..6 for the six-entry colour arrays.
        /// </summary>
        public int CurrentPlayerNum = 1;

        /// <summary>
        /// Root of every UI lookup in this class, set at the start of InitUI; all handlers depend
        /// on it being assigned first.
        /// </summary>
        Transform contentTran;

        void Awake()
        {
            // The controller must exist before InitUI, which immediately pulls a value through it.
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Serial);
            InitUI();
        }

        void Start()
        {

        }

        void Update()
        {
        }

        private void InitUI()
        {
            contentTran = this.transform.Find("ScrollView/Viewport/Content");

            // When the controller delivers the current light colour, its 0–1 channels are scaled
            // to the single-colour sliders' 0–255 range, e.g. r 0.5 becomes 127.5; args[0] is cast
            // directly, so it must be a Color.
            mController.PullValue(BRIRERELKeys.AIRobot_GetLightColor, (BaseEventMachine.OnEvent)((args) =>
            {
                Color newColor = (Color)args[0];
                SetSinglePreViewColor();
                contentTran.Find("SingleNodeR/Slider").GetComponent<Slider>().value = newColor.r * 255;
                contentTran.Find("SingleNodeG/Slider").GetComponent<Slider>().value = newColor.g * 255;
                contentTran.Find("SingleNodeB/Slider").GetComponent<Slider>().value = newColor.b * 255;
            }));


            // Paints all six robot and player swatches from the global arrays, slots 1 to 6.
            for (int i = 1; i <= 6; i++)
            {
                SetBattlePreviewRobotAndPlayerColor(i);
            }




            // Loads player 1's colours into the battle sliders and previews before the handlers
            // below are attached.
            SetBattleRGB(1);

            contentTran.Find("SingleNodeR/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnSingleNodeRValueChanged);
            contentTran.Find("SingleNodeG/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnSingleNodeGValueChanged);
            contentTran.Find("SingleNodeB/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnSingleNodeBValueChanged);

            contentTran.Find("PlayerNumNode/Slider").GetComponent<Slider>().onValueChanged.AddListener(SetCurrentPlayerNum);

            contentTran.Find("BattleRobotNodeR/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattleRobotColorRNodeValueChanged);
            contentTran.Find("BattleRobotNodeG/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattleRobotColorGNodeValueChanged);
            contentTran.Find("BattleRobotNodeB/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattleRobotColorBNodeValueChanged);

            contentTran.Find("BattlePlayerNodeR/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattlePlayerColorRNodeValueChanged);
            contentTran.Find("BattlePlayerNodeG/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattlePlayerColorGNodeValueChanged);
            contentTran.Find("BattlePlayerNodeB/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattlePlayerColorBNodeValueChanged);


            contentTran.Find("BattleColorTittleNode/Save").GetComponent<Button>().onClick.AddListener(OnSaveButtonClick);
            contentTran.Find("BattleColorTittleNode/Read").GetComponent<Button>().onClick.AddListener(OnReadButtonClick);
        }

        /// <summary>
        /// Recolours the Image on the given transform and does nothing when the transform has no
        /// Image component.
        /// </summary>
        private void SetImageObjectCOlor(Transform tran, Color color)
        {
            var image = tran.GetComponent<Image>();
            if (image != null)
            {
                image.color = color;
            }
        }

        //设置单一色
        public void OnSingleNodeRValueChanged(float value)
        {
            SetSinglePreViewColor();
        }

        public void OnSingleNodeGValueChanged(float value)
        {
            SetSinglePreViewColor();
        }

        public void OnSingleNodeBValueChanged(float value)
        {
            SetSinglePreViewColor();
        }

        /// <summary>
        /// Reads all three single sliders rather than using the changed value, so any one channel
        /// change rebuilds the full colour, e.g. (255, 128, 0) becomes (1, 0.502, 0). The colour is
        /// both sent to the robot and shown in the SingleColorNode swatch.
        /// </summary>
        private void SetSinglePreViewColor()
        {
            float r = contentTran.Find("SingleNodeR/Slider").GetComponent<Slider>().value;
            float g = contentTran.Find("SingleNodeG/Slider").GetComponent<Slider>().value;
            float b = contentTran.Find("SingleNodeB/Slider").GetComponent<Slider>().value;

            Color color = new Color(r / 255.0f, g / 255.0f, b / 255.0f);

            mController.SendRobotColor(color);
            Transform updateTran = contentTran.Find("SingleColorNode/Color");
            SetImageObjectCOlor(updateTran, color);
        }

        /// <summary>
        /// Refreshes swatch number playerNum (1-based) in both the robot and player panels from
        /// slot playerNum - 1 of the global arrays.
        /// </summary>
        private void SetBattlePreviewRobotAndPlayerColor(int playerNum)
        {
            Transform updateTran = contentTran.Find("RobotColorsNode/Panel/Color" + playerNum);
            SetImageObjectCOlor(updateTran, GlobeValue.CommonRobotColors[playerNum - 1]);

            updateTran = contentTran.Find("PlayerColorsNode/Panel/Color" + playerNum);
            SetImageObjectCOlor(updateTran, GlobeValue.CommonPlayerUIColors[playerNum - 1]);
        }

        /// <summary>
        /// Loads slot playerNum - 1 into the six battle sliders. Listeners are removed first
        /// because assigning a slider value raises onValueChanged, which would otherwise run
        /// OnRobot and OnPlayer, rewrite the global arrays mid-load and send a robot colour. They
        /// are re-added once all values are set.
        /// </summary>
        private void SetBattleRGB(int playerNum)
        {
            contentTran.Find("BattleRobotNodeR/Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();
            contentTran.Find("BattleRobotNodeG/Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();
            contentTran.Find("BattleRobotNodeB/Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();
            contentTran.Find("BattlePlayerNodeR/Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();
            contentTran.Find("BattlePlayerNodeG/Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();
            contentTran.Find("BattlePlayerNodeB/Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();

            contentTran.Find("BattleRobotNodeR/Slider").GetComponent<Slider>().value = GlobeValue.CommonRobotColors[playerNum - 1].r * 255;
            contentTran.Find("BattleRobotNodeG/Slider").GetComponent<Slider>().value = GlobeValue.CommonRobotColors[playerNum - 1].g * 255;
            contentTran.Find("BattleRobotNodeB/Slider").GetComponent<Slider>().value = GlobeValue.CommonRobotColors[playerNum - 1].b * 255;

            contentTran.Find("BattlePlayerNodeR/Slider").GetComponent<Slider>().value = GlobeValue.CommonPlayerUIColors[playerNum - 1].r * 255;
            contentTran.Find("BattlePlayerNodeG/Slider").GetComponent<Slider>().value = GlobeValue.CommonPlayerUIColors[playerNum - 1].g * 255;
            contentTran.Find("BattlePlayerNodeB/Slider").GetComponent<Slider>().value = GlobeValue.CommonPlayerUIColors[playerNum - 1].b * 255;


            Transform updateRobotTran = contentTran.Find("BattleColorNode/Color");
            Transform updatePlayerTran = contentTran.Find("BattlePlayerColorNode/Color");
            SetImageObjectCOlor(updateRobotTran, GlobeValue.CommonRobotColors[playerNum - 1]);
            SetImageObjectCOlor(updatePlayerTran, GlobeValue.CommonPlayerUIColors[playerNum - 1]);

            // The swatch captions show CurrentPlayerNum rather than the playerNum argument.
            contentTran.Find("BattleColorNode/Color/Text").GetComponent<Text>().text = CurrentPlayerNum.ToString();
            contentTran.Find("BattlePlayerColorNode/Color/Text").GetComponent<Text>().text = CurrentPlayerNum.ToString();


            contentTran.Find("BattleRobotNodeR/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattleRobotColorRNodeValueChanged);
            contentTran.Find("BattleRobotNodeG/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattleRobotColorGNodeValueChanged);
            contentTran.Find("BattleRobotNodeB/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattleRobotColorBNodeValueChanged);

            contentTran.Find("BattlePlayerNodeR/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattlePlayerColorRNodeValueChanged);
            contentTran.Find("BattlePlayerNodeG/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattlePlayerColorGNodeValueChanged);
            contentTran.Find("BattlePlayerNodeB/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnBattlePlayerColorBNodeValueChanged);
        }


        /// <summary>
        /// The slider's float is truncated to an int, e.g. 3.0 selects player 3, whose colours sit
        /// at array index 2.
        /// </summary>
        public void SetCurrentPlayerNum(float value)
        {
            CurrentPlayerNum = (int)value;
            SetBattleRGB(CurrentPlayerNum);
        }

        /// <summary>
        /// Writes only when num is a valid zero-based index; an out-of-range slot is silently
        /// ignored.
        /// </summary>
        private void UpdateGlobeRobotColor(int num, Color color)
        {
            if (num >= 0 && num < GlobeValue.CommonRobotColors.Length)
            {
                GlobeValue.CommonRobotColors[num] = color;
            }
        }

        private void UpdateGlobePlayerColor(int num, Color color)
        {

            if (num >= 0 && num < GlobeValue.CommonPlayerUIColors.Length)
            {
                GlobeValue.CommonPlayerUIColors[num] = color;
            }
        }

        public void OnBattleRobotColorRNodeValueChanged(float value)
        {
            OnRobot();
        }

        public void OnBattleRobotColorGNodeValueChanged(float value)
        {
            OnRobot();
        }

        public void OnBattleRobotColorBNodeValueChanged(float value)
        {
            OnRobot();
        }

        /// <summary>
        /// Rebuilds the robot colour from all three battle robot sliders, stores it in the current
        /// player's slot, refreshes that player's swatches and the large previews, and sends the
        /// colour to the robot so the change is visible on the hardware.
        /// </summary>
        private void OnRobot()
        {
            float r = contentTran.Find("BattleRobotNodeR/Slider").GetComponent<Slider>().value;
            float g = contentTran.Find("BattleRobotNodeG/Slider").GetComponent<Slider>().value;
            float b = contentTran.Find("BattleRobotNodeB/Slider").GetComponent<Slider>().value;

            Color color = new Color(r / 255.0f, g / 255.0f, b / 255.0f);

            UpdateGlobeRobotColor(CurrentPlayerNum - 1, color);
            SetBattlePreviewRobotAndPlayerColor(CurrentPlayerNum);


            mController.SendRobotColor(color);


            Transform updateRobotTran = contentTran.Find("BattleColorNode/Color");
            Transform updatePlayerTran = contentTran.Find("BattlePlayerColorNode/Color");
            SetImageObjectCOlor(updateRobotTran, GlobeValue.CommonRobotColors[CurrentPlayerNum - 1]);
            SetImageObjectCOlor(updatePlayerTran, GlobeValue.CommonPlayerUIColors[CurrentPlayerNum - 1]);

            contentTran.Find("BattleColorNode/Color/Text").GetComponent<Text>().text = CurrentPlayerNum.ToString();
            contentTran.Find("BattlePlayerColorNode/Color/Text").GetComponent<Text>().text = CurrentPlayerNum.ToString();
        }


        public void OnBattlePlayerColorRNodeValueChanged(float value)
        {
            OnPlayer();
        }

        public void OnBattlePlayerColorGNodeValueChanged(float value)
        {
            OnPlayer();
        }

        public void OnBattlePlayerColorBNodeValueChanged(float value)
        {
            OnPlayer();
        }

        /// <summary>
        /// Same flow as OnRobot for the player UI colour, except nothing is sent to the controller,
        /// since this colour is only shown on screen.
        /// </summary>
        private void OnPlayer()
        {
            float r = contentTran.Find("BattlePlayerNodeR/Slider").GetComponent<Slider>().value;
            float g = contentTran.Find("BattlePlayerNodeG/Slider").GetComponent<Slider>().value;
            float b = contentTran.Find("BattlePlayerNodeB/Slider").GetComponent<Slider>().value;
            Color color = new Color(r / 255.0f, g / 255.0f, b / 255.0f);
            UpdateGlobePlayerColor(CurrentPlayerNum - 1, color);
            SetBattlePreviewRobotAndPlayerColor(CurrentPlayerNum);

            Transform updateRobotTran = contentTran.Find("BattleColorNode/Color");
            Transform updatePlayerTran = contentTran.Find("BattlePlayerColorNode/Color");
            SetImageObjectCOlor(updateRobotTran, GlobeValue.CommonRobotColors[CurrentPlayerNum - 1]);
            SetImageObjectCOlor(updatePlayerTran, GlobeValue.CommonPlayerUIColors[CurrentPlayerNum - 1]);

            contentTran.Find("BattleColorNode/Color/Text").GetComponent<Text>().text = CurrentPlayerNum.ToString();
            contentTran.Find("BattlePlayerColorNode/Color/Text").GetComponent<Text>().text = CurrentPlayerNum.ToString();
        }





        /// <summary>
        /// After loading, every swatch is repainted and the sliders are reloaded for the current
        /// player so the UI matches the new array contents. The success toast appears even when no
        /// data file exists and nothing was loaded.
        /// </summary>
        public void OnReadButtonClick()
        {
            ReadData();
            for (int i = 1; i <= 6; i++)
            {
                SetBattlePreviewRobotAndPlayerColor(i);
            }
            SetBattleRGB(CurrentPlayerNum);
            Toast.MakeMessage("读取成功", ToastSheme.Sucess);
        }

        public void OnSaveButtonClick()
        {


            // Readable history entry: a timestamp, then six robot and six player colours written
            // as Color constructor text. It uses the current culture, so it is never parsed back.
            StringBuilder sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString() + "\nRobotColors:\n");
            for (int i = 0; i < 6; i++)
            {
                var color = GlobeValue.CommonRobotColors[i];
                sb.Append($"new Color({color.r},{color.g},{color.b}),\n");
            }
            sb.Append("PlayerColors:\n");
            for (int i = 0; i < 6; i++)
            {
                var color = GlobeValue.CommonPlayerUIColors[i];
                sb.Append($"new Color({color.r},{color.g},{color.b}),\n");
            }
            sb.Append("\n \n");

            // The second argument true appends, so each save adds another entry to the log.
            using (StreamWriter writer = new StreamWriter(Common.DataPath + "BattleColors.log", true, Encoding.UTF8))
            {
                writer.WriteLine(sb);
            }



            // Writes the machine-readable copy that ReadData parses back.
            SaveData();
            Toast.MakeMessage("保存成功", ToastSheme.Sucess);
        }

        /// <summary>
        /// Writes 36 invariant-culture floats, each followed by a comma: 18 robot channels, then 18
        /// player channels. Invariant culture keeps the decimal point a period, so a comma decimal
        /// separator can never break the split in ReadData.
        /// </summary>
        private void SaveData()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 6; i++)
            {
                var color = GlobeValue.CommonRobotColors[i];
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", color.r, color.g, color.b));
            }
            for (int i = 0; i < 6; i++)
            {
                var color = GlobeValue.CommonPlayerUIColors[i];
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", color.r, color.g, color.b));
            }

            // The second argument false overwrites, so the file holds only the latest save.
            using (StreamWriter writer = new StreamWriter(Common.DataPath + "BattleColorsData.log", false, Encoding.UTF8))
            {
                writer.WriteLine(sb);
            }

        }

        /// <summary>
        /// Parses the file from SaveData back into both global arrays and returns without changes
        /// when the file is missing. Splitting yields 37 pieces, the last being the trailing
        /// newline, which is ignored.
        /// </summary>
        private void ReadData()
        {
            string path = Common.DataPath + "BattleColorsData.log";

            if (!File.Exists(path))
            {
                return;
            }

            var text = File.ReadAllText(path);
            string[] str = text.Split(',');


            for (int i = 0; i < 6; i++)
            {
                // Robot colour i uses pieces 3i to 3i+2, e.g. slot 2 reads indices 6, 7 and 8. A
                // piece that is not a number makes float.Parse throw, and a file with fewer than
                // 36 values throws on indexing.
                float r = float.Parse(str[i * 3], CultureInfo.InvariantCulture);
                float g = float.Parse(str[i * 3 + 1], CultureInfo.InvariantCulture);
                float b = float.Parse(str[i * 3 + 2], CultureInfo.InvariantCulture);
                GlobeValue.CommonRobotColors[i] = new Color(r, g, b);
            }
            for (int i = 0; i < 6; i++)
            {
                // Player values start after the 18 robot values, e.g. player slot 1's green is
                // index 3*1+1+18 = 22.
                float r = float.Parse(str[i * 3 + 18], CultureInfo.InvariantCulture);
                float g = float.Parse(str[i * 3 + 1 + 18], CultureInfo.InvariantCulture);
                float b = float.Parse(str[i * 3 + 2 + 18], CultureInfo.InvariantCulture);
                GlobeValue.CommonPlayerUIColors[i] = new Color(r, g, b);
            }



        }


        /// <summary>
        /// Display name of this tool, an override of UITool.
        /// </summary>
        public override string GetName()
        {
            return "RGB设置";
        }
    }
}
