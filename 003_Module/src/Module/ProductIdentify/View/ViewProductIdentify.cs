/*
 * Shows which robot product is current and lets the user switch between S1 and EP through a toggle
 * panel, but only while the controller reports no connection. Awake picks a robot or simulator
 * controller from the simulator flag, subscribes to product changes and to the connect event, and
 * applies both current values immediately; OnDestroy removes both listeners. In the panel, the
 * toggle's child index is the product: child 0 is S1 and child 1 is EP. OK sends a change to the
 * manager only when the picked type differs from the current one.
 */
using Base.CONTROL;
using Base.TOOL;
using DG.Tweening;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;

namespace Module.ProductIdentify.View
{
	public class ViewProductIdentify : MonoBehaviour
	{
		private IControl mController;

		private bool IsConnect;

		private void Awake()
		{
			mController = ControllerFactory.GetControl((!COMMON.GlobeValue.IsSimulator) ? ConnectMode.Robot : ConnectMode.Simulator);
			ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductChanged;
			OnProductChanged(ProductIdentifyManager.defaultManager().Category, ProductIdentifyManager.defaultManager().ProductType);
			mController.AddListener(BRIRERELKeys.ON_CONNECT, OnRobotConnect, this);
			// The current connection state is passed as a boxed bool, matching the args[0] the
			// event handler reads.
			OnRobotConnect(mController.IsConnect());
		}

		private void OnDestroy()
		{
			ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductChanged;
			mController.RemoveListener(BRIRERELKeys.ON_CONNECT, OnRobotConnect, this);
		}

		private void OnProductChanged(BRIRERELProductCategory category, BRIRERELProductType productType)
		{
			SetCurrentProductUI(category, productType);
		}

		private void OnRobotConnect(params object[] args)
		{
			// args[0] must be a bool. Connected locks selection, and disconnected unlocks it.
			bool flag = (bool)args[0];
			if (flag)
			{
				SetCanSelectProductType(false);
			}
			else
			{
				SetCanSelectProductType(true);
			}
			IsConnect = flag;
		}

		/// <summary>
		/// Opens the panel and presets the two toggles to the current type; for Unknown or any
		/// other type, the toggles keep their previous states.
		/// </summary>
		public void OnShowSelectProductTypePanel()
		{
			transform.Find("SelectPanel").gameObject.SetActive(true);
			BRIRERELProductType productType = ProductIdentifyManager.defaultManager().ProductType;
			if (productType != BRIRERELProductType.Unknown)
			{
				if (productType != BRIRERELProductType.Robomaster_S1)
				{
					if (productType != BRIRERELProductType.Robomaster_EP)
					{
						return;
					}
					transform.Find("SelectPanel/Scroll View/Viewport/Content/TypeImage1").GetComponent<Toggle>().isOn = false;
					transform.Find("SelectPanel/Scroll View/Viewport/Content/TypeImage2").GetComponent<Toggle>().isOn = true;
				}
				else
				{
					transform.Find("SelectPanel/Scroll View/Viewport/Content/TypeImage1").GetComponent<Toggle>().isOn = true;
					transform.Find("SelectPanel/Scroll View/Viewport/Content/TypeImage2").GetComponent<Toggle>().isOn = false;
				}
			}
		}

		public void OnToggleValueChanged(bool value)
		{
			// Redraws every child of the toggle list. NorImage shows when the toggle is off and
			// ActiveImage when it is on, so each child needs a Toggle and both images.
			Transform transform = base.transform.Find("SelectPanel/Scroll View/Viewport/Content");
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				bool isOn = child.GetComponent<Toggle>().isOn;
				child.Find("NorImage").gameObject.SetActive(!isOn);
				child.Find("ActiveImage").gameObject.SetActive(isOn);
			}
		}

		public void OnOkButtonClick()
		{
			BRIRERELProductType productType = BRIRERELProductType.Unknown;
			Transform transform = base.transform.Find("SelectPanel/Scroll View/Viewport/Content");
			// If several toggles are on, the last one wins. If none is on, or only one past index
			// 1, the result stays Unknown; for example, only child 1 on gives Robomaster_EP.
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).GetComponent<Toggle>().isOn)
				{
					if (i == 0)
					{
						productType = BRIRERELProductType.Robomaster_S1;
					}
					else if (i == 1)
					{
						productType = BRIRERELProductType.Robomaster_EP;
					}
				}
			}
			// Skipping an unchanged type avoids a redundant change, which would also fire
			// OnProductChanged again. The category sent is always Custom.
			if (productType != ProductIdentifyManager.defaultManager().ProductType)
			{
				ProductIdentifyManager.defaultManager().ChangeCurrentProductType(BRIRERELProductCategory.Custom, productType);
			}
			OpenCloseSelectPanel(false);
		}

		public void OnCancelButtonClick()
		{
			OpenCloseSelectPanel(false);
		}

		private void OpenCloseSelectPanel(bool open)
		{
			if (open)
			{
				transform.Find("SelectPanel").gameObject.SetActive(true);
			}
			else
			{
				transform.Find("SelectPanel").gameObject.SetActive(false);
			}
		}

		private void SetCurrentProductUI(BRIRERELProductCategory category, BRIRERELProductType productType)
		{
			string text = "";
			switch (productType)
			{
			// Unknown reuses the S1 image as its picture. Any type not listed leaves both images
			// unchanged and logs an empty name.
			case BRIRERELProductType.Unknown:
				text = "Unknown";
				transform.Find("BgImage/S1Image").gameObject.SetActive(true);
				transform.Find("BgImage/EPImage").gameObject.SetActive(false);
				break;
			case BRIRERELProductType.Robomaster_S1:
				text = "ROBOMASTER S1";
				transform.Find("BgImage/S1Image").gameObject.SetActive(true);
				transform.Find("BgImage/EPImage").gameObject.SetActive(false);
				break;
			case BRIRERELProductType.Robomaster_EP:
				text = "ROBOMASTER EP";
				transform.Find("BgImage/S1Image").gameObject.SetActive(false);
				transform.Find("BgImage/EPImage").gameObject.SetActive(true);
				break;
			}
			Debug.Log("ViewProductIdentify: change producttype:" + text);
		}

		private void SetCanSelectProductType(bool canSelect)
		{
			if (canSelect)
			{
				transform.Find("BgImage/ChangeButton").gameObject.SetActive(true);
				transform.Find("BgImage").GetComponent<Button>().enabled = true;
				return;
			}
			transform.Find("BgImage/ChangeButton").gameObject.SetActive(false);
			transform.Find("BgImage").GetComponent<Button>().enabled = false;
			// Closing the panel while locking means an open selection cannot be confirmed after a
			// robot connects.
			OpenCloseSelectPanel(false);
		}
	}
}
