/*
 * Runs a timed shooting challenge on a connected robot. A state machine moves from a ready
 * countdown into play, where numbered markers appear and are cleared by IR hit events. It then
 * passes through a short speed-up or level-up pause and reaches an end screen when the timer runs
 * out. Ready leaves through the ReadyAnimaEnd event, SpeedUp and LevelUp return to Play after a
 * three-second clock, and Play picks its next state from the level table. Play's coroutines share
 * _time, the hit count and the wave count, while the component holds the score, the level index
 * and a ranking list that lasts for its lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.CONTROL;
using Base.TOOL;
using DG.Tweening;
using Module.Account;
using Module.SinglePlayer;
using UnityEngine;
using UnityEngine.UI;

using COMMON;

namespace Module.Challenger
{
    public class JudgeShoot : MonoBehaviour
    {
        /// <summary>
        /// Pairs a marker's displayed code with a hit count; CreateLevel gives every marker an HP
        /// of 3.
        /// </summary>
        public struct Marker
        {
            public string Code;
            public int HP;

            public Marker(string code, int hp)
            {
                Code = code;
                HP = hp;
            }
        }

        /// <summary>
        /// One ranking entry; OnEnterNewRecords sorts these by rScore, highest first.
        /// </summary>
        public struct Record
        {
            public string rName;
            public int rScore;

            public Record(string name, int score)
            {
                rName = name;
                rScore = score;
            }
        }

        /// <summary>
        /// _levelID packs stage and sub-level as tens and units digits, _time is the countdown per
        /// wave in seconds, and _markerNum is how many markers each wave shows, bounded by the five
        /// codes CreateLevel draws from.
        /// </summary>
        private struct Level
        {
            public int _levelID;
            public float _time;
            public int _markerNum;

            public Level(int id, float time, int num)
            {
                _levelID = id;
                _time = time;
                _markerNum = num;
            }
        }

        /// <summary>
        /// Number of waves the player must clear within one level entry before Judge leaves the
        /// Play state.
        /// </summary>
        int ARRINLEVEL = 3;
        /// <summary>
        /// Five stages of three sub-levels each: within a stage the time shrinks while the marker
        /// count stays the same, and each new stage adds one marker. _curLevel indexes this array
        /// and never goes past the last entry.
        /// </summary>
        private Level[] _Levels = new Level[15]
        {
            new Level(11, 10.0f, 1),
            new Level(12, 7.0f, 1),
            new Level(13, 4.0f, 1),
            new Level(21, 10.0f, 2),
            new Level(22, 7.0f, 2),
            new Level(23, 4.0f, 2),
            new Level(31, 10.0f, 3),
            new Level(32, 8.0f, 3),
            new Level(33, 5.0f, 3),
            new Level(41, 13.0f, 4),
            new Level(42, 10.0f, 4),
            new Level(43, 7.0f, 4),
            new Level(51, 14.0f, 5),
            new Level(52, 11.0f, 5),
            new Level(53, 8.0f, 5),
        };




        /// <summary>
        /// Gun value read in Awake so OnDestroy can put it back.
        /// </summary>
        private int restore_gunType;
        private int _score;
        /// <summary>
        /// Index into _Levels; reset to 0 by RePlay and advanced by SpeedUp and LevelUp.
        /// </summary>
        private int _curLevel;
        private StateMachine<JudgeShoot> mStateMachine;
        /// <summary>
        /// Kept across rounds, so the ranking grows with each entry until OnDestroy replaces it.
        /// </summary>
        private List<Record> records = new List<Record>();

        private void Awake()
        {
            // The gun setting is saved before being forced to 1, and overheat increase is set to
            // 200, while the challenge is loaded; OnDestroy reverses both.
            restore_gunType = ConfigurationManager.GetValue<int>(new string[4] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" });
            ConfigurationManager.SetValue(1, new string[4] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" });
            ConfigurationManager.SetValue(200, new string[4] { "SinglePlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value" });

            EventMachine.Register(ChallengerEventID.ReadyAnimaEnd, OnReadyAnimaEnd);

            // Shifts the score panel left by the notch height so the notch does not cover it.
            Vector2 scorePanel_pos = transform.Find("PlayState/ScorePanel").GetComponent<RectTransform>().anchoredPosition;
            transform.Find("PlayState/ScorePanel").GetComponent<RectTransform>().anchoredPosition = new Vector2(scorePanel_pos.x - GlobeValue.NotchHeight, scorePanel_pos.y);
        }

        private void OnEnable()
        {
            // Every enable starts a new round, provided the device is connected.
            RePlay();
        }

        private void OnDisable()
        {
            // StateEnd's Enter already sends the closing analytic event, so it is sent here only
            // when the object is disabled mid-round, pairing with the opening event from
            // StateReady.
            if (mStateMachine != null && (state)mStateMachine.CurrentStateKey() != state.End)
            {
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "single_challenge_shoot", false);
            }
        }

        public void OnDestroy()
        {
            // Restores the gun saved in Awake and sets overheat increase back to 0.
            ConfigurationManager.SetValue(restore_gunType, new string[4] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" });
            ConfigurationManager.SetValue(0, new string[4] { "SinglePlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value" });
            records = new List<Record>();
            // mStateMachine is created in RePlay only when the device is connected, so it may
            // still be null here.
            if (mStateMachine != null)
                mStateMachine.End();
            EventMachine.Unregister(ChallengerEventID.ReadyAnimaEnd, OnReadyAnimaEnd);
        }

        private void Update()
        {
            if (mStateMachine != null)
                mStateMachine.Update();
        }

        public void RePlay()
        {
            // The WIFI controller is checked in the simulator and UART otherwise; without a
            // connection only a prompt is shown and the current state is left as it is.
            if (!ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.WIFI : ConnectMode.UART).IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("single_device_not_connect"));
                return;
            }

            Score = 0;
            _curLevel = 0;
            // The state machine is built once and reused by later replays.
            if (mStateMachine == null)
                InitilizeState();
            mStateMachine.ChangeState(state.Ready);
        }

        private int Score
        {
            get { return _score; }
            // Writing Score also refreshes the on-screen value and plays a punch-scale tween, so
            // even resetting to 0 animates.
            set
            {
                _score = value;
                transform.Find("PlayState/ScorePanel/Score").GetComponent<Text>().text = _score.ToString();
                transform.Find("PlayState/ScorePanel/Score").DOPunchScale(Vector3.one * 0.5f, 0.2f);
            }
        }

        enum state
        {
            Ready,
            Play,
            SpeedUp,
            LevelUp,
            End,
        }

        void InitilizeState()
        {
            mStateMachine = new StateMachine<JudgeShoot>(this);
            mStateMachine.Add(state.Ready, new StateReady());
            mStateMachine.Add(state.Play, new StatePlay());
            mStateMachine.Add(state.SpeedUp, new StateSpeedUp());
            mStateMachine.Add(state.LevelUp, new StateLevelUp());
            mStateMachine.Add(state.End, new StateEnd());

            mStateMachine.SetCurrentState(state.Ready);
        }

        /// <summary>
        /// Callback for the three-second clock started by SpeedUp and LevelUp.
        /// </summary>
        void ChangeStateToPlay()
        {
            mStateMachine.ChangeState(state.Play);
        }

        /// <summary>
        /// Raised by ReadyAnima when its start animation finishes, which ends the countdown.
        /// </summary>
        public void OnReadyAnimaEnd(params object[] args)
        {
            mStateMachine.ChangeState(state.Play);
        }

        class StateReady : State<JudgeShoot>
        {
            private JudgeShoot _root;

            /// <summary>
            /// Starts the countdown animation and locks robot control until Exit; the analytic
            /// start event sent here is closed either by StateEnd or by OnDisable.
            /// </summary>
            public override void Enter(JudgeShoot root)
            {
                EventMachine.SendEvent(ChallengerEventID.PlayReadyAnima);
                EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, true);
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "single_challenge_shoot", true);
            }

            public override void Exit(JudgeShoot root)
            {
                EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, false);
            }

        }

        /// <summary>
        /// Runs one level entry as up to ARRINLEVEL waves: Judge drives the timer and wave
        /// progression, TimeSliderLerp mirrors _time on the UI, and OnTarget counts hits from the
        /// IR marker events.
        /// </summary>
        class StatePlay : State<JudgeShoot>
        {
            List<Marker> _markers = new List<Marker>();
            private JudgeShoot _root;
            private float _time;
            int _CurrTargetCount;
            private int _CurrArray;
            Level _level;

            public override void Enter(JudgeShoot root)
            {
                _root = root;
                // Vision detection and the IR marker objects are siblings of this panel and are
                // active only while playing; StateEnd turns them off.
                root.transform.parent.Find("VisionDetection").gameObject.SetActive(true);
                root.transform.parent.Find("IrShootMarker").gameObject.SetActive(true);
                // Music keeps playing across SpeedUp and LevelUp, since only StateEnd stops it.
                if (!root.GetComponent<AudioSource>().isPlaying)
                {
                    root.GetComponent<AudioSource>().Play();
                }
                root.transform.Find("PlayState").gameObject.SetActive(true);

                EventMachine.Register(IrShootMarkerEvent.IrShootMarkerEventID_ShotTarget, OnTarget);
                // The wave count restarts at zero each time Play is entered, so every level entry
                // needs ARRINLEVEL fresh clears.
                _CurrArray = 0;
                root.StartCoroutine(Judge());
                root.StartCoroutine(TimeSliderLerp());
            }


            public override void Exit(JudgeShoot root)
            {
                root.transform.Find("PlayState").gameObject.SetActive(false);
                EventMachine.Unregister(IrShootMarkerEvent.IrShootMarkerEventID_ShotTarget, OnTarget);
                // Stops Judge and TimeSliderLerp, along with any other coroutine running on this
                // component.
                root.StopAllCoroutines();
            }


            /// <summary>
            /// Builds one wave from the current level entry: it resets the timer and hit count,
            /// clears the previous wave's markers and spawns _markerNum new ones.
            /// </summary>
            void CreateLevel()
            {
                _level = _root._Levels[_root._curLevel];
                // Splits the id into stage and sub-level, so 23 shows as 2 - 3.
                _root.transform.Find("PlayState/LevelPanel/Level").GetComponent<Text>().text = (_level._levelID / 10).ToString() + " - " + (_level._levelID % 10).ToString();
                _time = _level._time;
                _CurrTargetCount = 0;
                Debug.Log(_time);
                Transform markers = _root.transform.Find("PlayState/Markers");
                // The first two children and any object named Marker (the template cloned below)
                // are kept. Destroy is deferred to the end of the frame, so childCount does not
                // shrink during this loop.
                for (int i = 2; i < markers.childCount; i++)
                {
                    Transform child = markers.GetChild(i);
                    if (child.name != "Marker")
                    {
                        Destroy(child.gameObject);
                    }
                }
                GameObject markerTemp = _root.transform.Find("PlayState/Markers/Marker").gameObject;
                // Codes are drawn without repeats, so a wave never shows the same number twice and
                // holds at most five markers.
                List<string> num = new List<string> { "1", "2", "3", "4", "5" };



                for (int i = 0; i < _level._markerNum; i++)
                {
                    string index = num[UnityEngine.Random.Range(0, num.Count)];
                    num.Remove(index);
                    _markers.Add(new Marker(index, 3));
                    GameObject mark = Instantiate(markerTemp, markerTemp.transform.parent);
                    mark.transform.Find("Text").GetComponent<Text>().text = index;
                    mark.SetActive(true);
                }
                // The slider's max becomes the value Judge refills _time with after each cleared
                // wave.
                _root.transform.Find("PlayState/TimeSlider").GetComponent<Slider>().maxValue = _level._time;
            }

            /// <summary>
            /// Per-frame loop that counts _time down, refills it after each cleared wave and
            /// chooses the next state.
            /// </summary>
            IEnumerator Judge()
            {


                CreateLevel();
                while (true)
                {
                    _time -= Time.deltaTime;
                    // After the last wave, an id ending in 3 finishes a stage and goes to LevelUp,
                    // and any other id goes to SpeedUp. For example, id 13 leads to LevelUp and id
                    // 12 to SpeedUp.
                    if (_CurrArray >= _root.ARRINLEVEL)
                    {
                        if (_root._Levels[_root._curLevel]._levelID % 10 == 3)
                        {
                            _root.mStateMachine.ChangeState(state.LevelUp);
                        }
                        else
                        {
                            _root.mStateMachine.ChangeState(state.SpeedUp);
                        }
                        yield break;
                    }
                    // A cleared wave restores the full time, flashes the slider and shows the
                    // checker for one second, and _time is not reduced during that wait. The next
                    // wave is built only if waves remain; otherwise the check at the top of the
                    // next iteration changes state.
                    if (_CurrTargetCount >= _level._markerNum)
                    {
                        _CurrArray++;
                        _time = _root.transform.Find("PlayState/TimeSlider").GetComponent<Slider>().maxValue;
                        _root.transform.Find("PlayState/TimeSlider/Fill Area/WhiteEffect").GetComponent<Animator>().Play("TimeSliderWhite");
                        _root.transform.Find("PlayState/Markers/Checker").gameObject.SetActive(true);
                        yield return new WaitForSeconds(1.0f);
                        _root.transform.Find("PlayState/Markers/Checker").gameObject.SetActive(false);
                        if (_CurrArray < _root.ARRINLEVEL)
                        {
                            CreateLevel();
                        }
                    }
                    // Running out of time ends the whole round, not just the current wave.
                    if (_time <= 0)
                    {
                        _root.mStateMachine.ChangeState(state.End);
                        yield break;
                    }
                    yield return null;
                }
            }

            /// <summary>
            /// With t = deltaTime * 20 the slider moves part of the way each frame: at 60 fps t is
            /// about 0.33, so a third of the gap closes per frame. The text shows _time directly,
            /// so 7.5 appears as 07.50.
            /// </summary>
            IEnumerator TimeSliderLerp()
            {
                Slider timeSlider = _root.transform.Find("PlayState/TimeSlider").GetComponent<Slider>();
                Text timeText = _root.transform.Find("PlayState/TimeSlider/TimeText").GetComponent<Text>();
                while (true)
                {
                    timeText.text = _time.ToString("00.00");
                    timeSlider.value = Mathf.Lerp(timeSlider.value, _time, Time.deltaTime * 20);
                    yield return null;
                }
            }

            /// <summary>
            /// Maps IR codes 11 to 15 to marker texts 1 to 5; any other code leaves NULL, which
            /// matches no spawned marker. The first marker with matching text is removed, a +100
            /// popup is shown for one second and the hit counts toward the wave.
            /// </summary>
            void OnTarget(params object[] args)
            {
                int code = (int)args[0];
                string ss = "NULL";

                switch (code)
                {
                    case 11: ss = "1"; break;
                    case 12: ss = "2"; break;
                    case 13: ss = "3"; break;
                    case 14: ss = "4"; break;
                    case 15: ss = "5"; break;
                }

                Transform markers = _root.transform.Find("PlayState/Markers");
                for (int i = 2; i < markers.childCount; i++)
                {
                    Transform child = markers.GetChild(i);
                    if (child.Find("Text").GetComponent<Text>().text == ss)
                    {
                        Destroy(child.gameObject);
                        GameObject add = Instantiate(_root.transform.Find("PlayState/Add100").gameObject, _root.transform.Find("PlayState"));
                        add.SetActive(true);
                        Destroy(add, 1.0f);
                        _CurrTargetCount++;
                        _root.Score += 100;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the speed-up panel, moves to the next level entry unless already on the last
        /// (which then repeats), and returns to Play after three seconds.
        /// </summary>
        class StateSpeedUp : State<JudgeShoot>
        {
            public override void Enter(JudgeShoot root)
            {
                root.transform.Find("SpeedUpState").gameObject.SetActive(true);
                if (root._curLevel + 1 < root._Levels.Length)
                    root._curLevel++;
                ClockMachine.It.CreateClock(3.0f, root.ChangeStateToPlay);
            }

            public override void Exit(JudgeShoot root)
            {
                root.transform.Find("SpeedUpState").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same flow as StateSpeedUp with the level-up panel; it is reached when a stage's third
        /// sub-level is cleared.
        /// </summary>
        class StateLevelUp : State<JudgeShoot>
        {
            public override void Enter(JudgeShoot root)
            {
                root.transform.Find("LevelUpState").gameObject.SetActive(true);
                if (root._curLevel + 1 < root._Levels.Length)
                    root._curLevel++;
                ClockMachine.It.CreateClock(3.0f, root.ChangeStateToPlay);
            }

            public override void Exit(JudgeShoot root)
            {
                root.transform.Find("LevelUpState").gameObject.SetActive(false);
            }
        }

        class StateEnd : State<JudgeShoot>
        {

            /// <summary>
            /// Stops music, locks robot control, sends the closing analytic event, hides the
            /// detection objects, shows the final score and focuses the name field, then stops any
            /// custom skill on the controller.
            /// </summary>
            public override void Enter(JudgeShoot root)
            {
                if (root.GetComponent<AudioSource>().isPlaying)
                {
                    root.GetComponent<AudioSource>().Stop();
                }
                EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, true);
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "single_challenge_shoot", false);
                root.transform.parent.Find("VisionDetection").gameObject.SetActive(false);
                root.transform.parent.Find("IrShootMarker").gameObject.SetActive(false);
                root.transform.Find("EndState").gameObject.SetActive(true);
                root.transform.Find("EndState/ResultPanel/Score").GetComponent<Text>().text = root.Score.ToString();
                root.transform.Find("EndState/ResultPanel/InputField").GetComponent<InputField>().Select();

                ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.WIFI : ConnectMode.UART).StopCustomSkill(null);
            }

            /// <summary>
            /// Resets the end screen to the result view with the ranking hidden, so the next round
            /// starts from name entry.
            /// </summary>
            public override void Exit(JudgeShoot root)
            {
                root.transform.Find("EndState").gameObject.SetActive(false);
                root.transform.Find("EndState/RankingPanel").gameObject.SetActive(false);
                root.transform.Find("EndState/ResultPanel").gameObject.SetActive(true);
                EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, false);
            }
        }

        /// <summary>
        /// Adds the entered name and the current score to the ranking, shows the top five and
        /// reports the score.
        /// </summary>
        public void OnEnterNewRecords()
        {
            string name = transform.Find("EndState/ResultPanel/InputField").GetComponent<InputField>().text;
            // An empty name is stored as Player 1.
            if (name == "")
            {
                name = "Player 1";
            }
            Record temp = new Record(name, Score);
            records.Add(temp);
            // Sorts by score, highest first; scores 300, 900 and 600 become 900, 600 and 300.
            records.Sort((x, y) => y.rScore.CompareTo(x.rScore));
            transform.Find("EndState/ResultPanel").gameObject.SetActive(false);
            transform.Find("EndState/RankingPanel/Name").GetComponent<Text>().text = name;
            transform.Find("EndState/RankingPanel/Score").GetComponent<Text>().text = Score.ToString();
            Transform list = transform.Find("EndState/RankingPanel/List/Viewport/Content");
            // Keeps child 0 and removes the previous rows; the row template is then looked up by
            // the name Cell.
            for (int i = 1; i < list.childCount; i++)
            {
                Destroy(list.GetChild(i).gameObject);
            }
            for (int i = 0; i < records.Count && i < 5; i++)
            {
                GameObject cell = Instantiate(list.Find("Cell").gameObject, list);
                cell.transform.Find("Rank").GetComponent<Text>().text = (i + 1).ToString();
                cell.transform.Find("Name").GetComponent<Text>().text = records[i].rName;
                cell.transform.Find("Score").GetComponent<Text>().text = records[i].rScore.ToString();
                // Every second row (ranks 2 and 4) gets its background image enabled for striping.
                if (i % 2 == 1)
                {
                    cell.GetComponent<Image>().enabled = true;
                }
                cell.SetActive(true);
            }
            transform.Find("EndState/RankingPanel").gameObject.SetActive(true);

            // Passes this round's score to UpdateUserChallengeShootScore.
            BRIRERELUserGrowthManger.defaultManager().UpdateUserChallengeShootScore(Score);


        }

        public void OnEndGame()
        {
            // Sends EndGame tagged with ChallengerShootGame.
            EventMachine.SendEvent(ChallengerEventID.EndGame, "ChallengerShootGame");

        }


    }
}
