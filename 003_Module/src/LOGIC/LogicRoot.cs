/*
 * Persistent singleton component that owns the app's state machine and drives the per-frame
 * updates. In Awake, an instance for which IsSingle is false destroys its own GameObject and stops
 * there. The kept instance survives scene loads, adds the SystemManager and DataPool components,
 * builds the state machine and lets the subclass register its states; it sets no current state.
 * Update ticks the state machine first, then every running system, then the clock and counter
 * machines. The LoadScene coroutines wait for the end of the frame before starting an async load,
 * and one overload runs a callback once that load completes.
 */
using Base.CONTROL;
using Base.TOOL;
using UnityEngine;
using COMMON;
using Base.AppService;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Robot.Advance;
using BRIREREL.Features;
using Module.Account;

namespace LOGIC
{
    public abstract class LogicRoot : U3DSingleton<LogicRoot>
    {
        protected StateMachine<LogicRoot> mStateMachine;

        protected abstract void RegisterStates();

        private void Awake()
        {
            // The return matters: without it the rest of Awake would still run on an object
            // already marked for destruction.
            if (!IsSingle)
            {
                GameObject.Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(base.gameObject);
            ValnoRex.BRIRERELThreading.Initialize();

            gameObject.AddComponent<SystemManager>();
            gameObject.AddComponent<DataPool>();

            // The machine must exist before RegisterStates, because subclasses add their states to
            // this field.
            mStateMachine = new StateMachine<LogicRoot>(this);
            RegisterStates();
            Application.runInBackground = true;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        private void Update()
        {
            mStateMachine.Update();
            SystemManager.CustomUpdate();
            Base.TOOL.Singleton<ClockMachine>.It.CustomUpdate(Time.deltaTime);
            Base.TOOL.Singleton<CounterMachine>.It.CustomUpdate();
            // Scaled delta drives CustomUpdate and unscaled delta drives RealTimeUpdate, so the
            // two clock paths differ whenever Time.timeScale is not 1.
            Base.TOOL.Singleton<ClockMachine>.It.RealTimeUpdate(Time.unscaledDeltaTime);
        }

        public void ChangeState(System.Enum type)
        {
            mStateMachine.ChangeState(type);
        }

        public System.Collections.IEnumerator LoadScene(string name, UnityEngine.SceneManagement.LoadSceneMode mode = UnityEngine.SceneManagement.LoadSceneMode.Single)
        {
            yield return new WaitForEndOfFrame();
            var asyn = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, mode);
            yield return asyn;
        }

        public System.Collections.IEnumerator LoadScene(string name, System.Action action, UnityEngine.SceneManagement.LoadSceneMode mode = UnityEngine.SceneManagement.LoadSceneMode.Single)
        {
            yield return new WaitForEndOfFrame();
            var asyn = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, mode);
            yield return asyn;
            // Runs only after the awaited operation has finished, so the callback sees the new
            // scene loaded.
            action();
        }

    }
}
