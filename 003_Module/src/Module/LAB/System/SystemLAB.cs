/*
 * Runs the lab module. start shows the lab view, picks a virtual or Bluetooth controller by the
 * simulator flag, raises the frame rate to 60 and listens for network reachability. stop closes
 * the view, restores the saved frame rate and drops the reachability handler. A two-state machine
 * ticked from update stays in Initialize, which handles close and delete-scratch events. The close
 * event moves it to End, whose entry sends the event to go back to the menu. Whenever the network
 * becomes reachable, the account token is checked.
 */
using Base;
using Base.AppService;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using LOGIC;
using Module.LAB.Virtual;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.LAB.System
{
	public class SystemLAB : ISystem
	{
		private enum State
		{
			Initialize,
			End,
		}
		
		class StateInitialize : State<SystemLAB>
		{
			SystemLAB mRoot;
			public override void Enter(SystemLAB root)
			{
				mRoot = root;
				// Handlers are added on Enter and removed on Exit, so once the state is left,
				// close and delete events are no longer handled here.
				EventMachine.Register( LABEventID.Event_UICloseLab, OnEnd);
				EventMachine.Register(LABEventID.Event_DeleteScratch, OnDeleteScratch);
			}

			public override void Execute(SystemLAB root)
			{
			}

			public override void Exit(SystemLAB root)
			{
				EventMachine.Unregister( LABEventID.Event_UICloseLab, OnEnd);
				EventMachine.Unregister(LABEventID.Event_DeleteScratch, OnDeleteScratch);
			}
            
			void OnEnd(params object[] args)
			{
				mRoot.mStateMachine.ChangeState(State.End);
			}
            
			void OnDeleteScratch(params object[] args)
			{
				// args[0] is the guid and args[1] the sign, both cast to string and sent as a
				// GuidSignRemove scratch command.
				BRIRERELControlScratchParamValue argv = new BRIRERELControlScratchParamValue();
				argv.type = BRIRERELControlScratchType.GuidSignRemove;
				argv.guid = (string) args[0];
				argv.sign = (string) args[1];
				BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.Control_Scratch, argv);
			}
		}
		
		class StateEnd : State<SystemLAB>
		{
			public override void Enter(SystemLAB root)
			{
				EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
			}
		}
		
		protected StateMachine<SystemLAB> mStateMachine;
		
		/// <summary>
		/// This holds the frame rate from before start, which stop restores.
		/// </summary>
		private int _framerate;

		private IControl mController;
		public void start()
		{       
			COMMON.Loading.SetTipInfo(ModuleType.MT_LAB);
			EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_LAB);
			//子模块连接蓝牙
			mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ?ConnectMode.Virtual: ConnectMode.Bluetooth);
			mController.SendCurrState(BRIRERELAppPage.ScratchPage, BRIRERELAppScene.ProgramablePage);
			U3DSingleton<VirtualControlManager>.Instance.Init();
			
			mStateMachine = new StateMachine<SystemLAB>(this);
			RegisterStates();

			// The previous value is saved before it is overwritten so stop can put it back.
			_framerate = Application.targetFrameRate;
			
			Application.targetFrameRate = 60;
			BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
			// Calling the handler once with the current value runs a token check at start if the
			// network is already reachable.
			OnReachabilityChanged( BRIRERELNetworkManager.DefaultManager().InternetReachable);
		}

		public void update()
		{
			mStateMachine.Update();
		}

		public void stop()
		{
			EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_LAB);
			Application.targetFrameRate = _framerate;
			
			BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnReachabilityChanged;
		}
		
		void OnReachabilityChanged(bool reachable)
		{
			if (reachable)
			{
				BRIREREL.Foundations.Singleton<AccountManager>.Instance.CheckIsTokenInvalid(null);
			}
		}
		
		/// <summary>
		/// 当状态没有被定义时，默认添加的状态
		/// </summary>
		protected virtual void RegisterStates()
		{
			mStateMachine.Add(State.Initialize, new StateInitialize());
			mStateMachine.Add(State.End, new StateEnd());
			
			// The initial state is set only after both states are added, so Initialize can be
			// entered.
			mStateMachine.SetCurrentState(State.Initialize);
		}
	}
}
