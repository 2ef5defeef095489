using UnityEngine;

namespace COMMON
{
	/// <summary>
	/// Bugly setup runs once; Start is empty and nothing in this class calls Initilize.
	/// </summary>
	public class BuglyTool : MonoBehaviour {
		
		const string kBuglyAppIDForiOS = "YOUR_BUGLY_IOS_APP_ID"; //Input you Bugly App ID for iOS
		const string kBuglyAppIDForAndroid = "YOUR_BUGLY_ANDROID_APP_ID"; //Input you Bugly App ID for Android
		const string kBuglyUserID = "RoboMaster"; 
		bool _isInitilize = false;

		void Start () {
		}

		void Initilize()
		{
			// Guards against installing the exception handler twice.
			if (_isInitilize)
			{
				return;
			}

			_isInitilize = true;
			BuglyAgent.SetUserId(kBuglyUserID);
			BuglyAgent.EnableExceptionHandler();
		}

	}
}
