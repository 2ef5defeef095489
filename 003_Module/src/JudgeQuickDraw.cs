/*
 * Quick-draw game panel that shows its score in the "PlayState/Score" Text child and runs a Ready,
 * Play, End state machine. Ready waits two seconds, then switches to Play. End shows the
 * "EndState" child and writes the score there, and leaving End hides it again. Enabling the
 * component resets the score to 0, which also refreshes the text.
 */
using System.Collections;
using Base.TOOL;
using UnityEngine;
using UnityEngine.UI;

public class JudgeQuickDraw : MonoBehaviour {

    /// <summary>
    /// Small value type that wraps an integer Id.
    /// </summary>
    public struct Marker
    {
        public int Id;
        public Marker(int id)
        {
            Id = id;
        }
    }


    private enum state
    {
        Ready,
        Play,
        End,
    }

    private int _score = 0;

    StateMachine<JudgeQuickDraw> mStateMachine;

    void Start()
    {

    }

    void Update()
    {
        

    }

    void OnEnable()
    {
        RePlay();
    }
    
    void RePlay()
    {
        Score = 0;
    }


    void OnDestroy()
    {


    }

    /// <summary>
    /// The setter looks up the child path on every write. If "PlayState/Score" is missing, Find
    /// returns null and the assignment throws.
    /// </summary>
    int Score
    {
        get { return _score; }
        set
        {
            _score = value;

            transform.Find("PlayState/Score").GetComponent<Text>().text = _score.ToString();
        }
    }

    /// <summary>
    /// All three states are registered before the starting state is chosen, so the key Ready
    /// already exists when it is selected.
    /// </summary>
    void InitilizeState()
    {
        mStateMachine = new StateMachine<JudgeQuickDraw>(this);
        mStateMachine.Add(state.Ready, new StateReady());
        mStateMachine.Add(state.Play, new StatePlay());
        mStateMachine.Add(state.End, new StateEnd());
        mStateMachine.SetCurrentState(state.Ready);
    }

    class StateReady : State<JudgeQuickDraw>
    {
        JudgeQuickDraw _root;


        public override void Enter(JudgeQuickDraw root)
        {
            // The root is stored because the coroutine later needs it to reach the state machine.
            _root = root;
            // The coroutine runs on the root MonoBehaviour, so disabling or destroying that object
            // stops the countdown.
            _root.StartCoroutine(CountDown());
        }

        public override void Exit(JudgeQuickDraw root)
        {
            base.Exit(root);
        }

        IEnumerator CountDown()
        {
            yield return new WaitForSeconds(2);
            _root.mStateMachine.ChangeState(state.Play);
        }

    }

    class StatePlay : State<JudgeQuickDraw>
    {
        
    }


    class StateEnd : State<JudgeQuickDraw>
    {
        JudgeQuickDraw _root;

        public override void Enter(JudgeQuickDraw root)
        {          

            // The panel is activated before its "EndState/Sorce" label is written with the current
            // Score.
            root.transform.Find("EndState").gameObject.SetActive(true);
            root.transform.Find("EndState/Sorce").GetComponent<Text>().text = root.Score.ToString();

        }

        public override void Exit(JudgeQuickDraw root)
        {
            root.transform.Find("EndState").gameObject.SetActive(false);
        }


    }
}
