/*
 * Data models that Newtonsoft.Json serializes as replies to the web page. Each reply is a
 * VirtualWebAckMessage that holds an error object with a numeric code and, for successful replies,
 * a data payload. Payload classes derive from WebDataMessage so that any of them fits the data
 * slot. ProgramListModuleParam flattens a scratch project into the fields a project list needs.
 * The audio node and play-progress classes do not derive from WebDataMessage, so they cannot be
 * placed in the data slot directly; the node classes are carried inside list payloads.
 */
using System.Collections.Generic;
using Base.TOOL;
using BRIREREL;
using Newtonsoft.Json;
using UnityEngine;
using System;
using Base;
using Newtonsoft.Json.Linq;

namespace Virtual
{
	/// <summary>
	/// 编程列表的模块数据
	/// </summary>
	public class ProgramListModuleParam
	{
		/// <summary>
		/// 工程的唯一guid 标识
		/// </summary>
		[JsonProperty]
		public string guid;

		/// <summary>
		/// 工程的名称
		/// </summary>
		[JsonProperty]
		public string title;

		/// <summary>
		/// 创建时间
		/// </summary>
		[JsonProperty]
		public string createTime;

		/// <summary>
		/// 0：普通编程；1：FPV挑战赛；2：出击消灭星星
		/// </summary>
		[JsonProperty]
		public int type;

		/// <summary>
		/// 最低支持的 App 版本号
		/// </summary>
		[JsonProperty]
		public string appMinVersion;

		/// <summary>
		/// Copies the project's identifiers as they are, then maps the skill type reported by the
		/// lab manager singleton to the numeric code documented on type.
		/// </summary>
		public ProgramListModuleParam(BRIRERELScratchProject project)
		{
			guid = project.GuidNum;
			title = project.Title;
			createTime = project.CreatDate;
			appMinVersion = project.AppMinVersion;

			switch (BRIREREL.Foundations.Singleton<COMMON.BRIRERELLabManager>.Instance.SkillTypeForProject(project))
			{
				case COMMON.BrirerelScratchProjectSkillType.Normal:
					type = 0;
					break;

				case COMMON.BrirerelScratchProjectSkillType.FpvSkill:
					type = 1;
					break;

				case COMMON.BrirerelScratchProjectSkillType.ApmSkill:
					type = 2;
					break;

				// Any skill type other than the three listed also yields 0, so it is reported the
				// same way as ordinary programming.
				default:
					type = 0;
					break;
			}
		}
	}

	/// <summary>
	/// 网页回复模块
	/// </summary>
	public class WebDataMessage { }

	public class WebErrorMessage
	{
		/// <summary>
		/// Serialized as the reply's error code: 0 from the parameterless constructor, otherwise
		/// the integer value of the given WebAckErrorType.
		/// </summary>
		[JsonProperty]
		public int code { get; set; }

		public WebErrorMessage()
		{
			code = 0;
		}

		public WebErrorMessage(WebAckErrorType error)
		{
			code = (int)error;
		}
	}

	/// <summary>
	/// Envelope for every reply. Each constructor sets error, while data is set only by the payload
	/// constructor and stays null otherwise.
	/// </summary>
	public class VirtualWebAckMessage
	{
		[JsonProperty]
		public WebErrorMessage error { get; set; }
		/// <summary>
		/// Declared as the base type, but Newtonsoft.Json writes an object using its runtime type,
		/// so the subclass's properties appear under data.
		/// </summary>
		[JsonProperty]
		public WebDataMessage data { get; set; }

		/// <summary>
		/// Default reply: error code 0 and a null data.
		/// </summary>
		public VirtualWebAckMessage()
		{
			error = new WebErrorMessage();
		}

		/// <summary>
		/// Error-only reply. data stays null, so the page receives only the error code.
		/// </summary>
		public VirtualWebAckMessage(WebAckErrorType errorType)
		{
			error = new WebErrorMessage(errorType);
		}

		/// <summary>
		/// Successful reply: stores the payload and sets the code to WebAckErrorType.NoError.
		/// </summary>
		public VirtualWebAckMessage(WebDataMessage dataMessage)
		{
			data = dataMessage;
			error = new WebErrorMessage(WebAckErrorType.NoError);
		}
	}

	/// <summary>
	/// 获取mainCommandGetLanguage数据模型
	/// </summary>
	public class VirtualWebAckGetLanguageMessage : WebDataMessage
	{
		/// <summary>
		/// 1 代表中文；2 代表英文
		/// </summary>
		/// <value>The LanguageID.</value>
		[JsonProperty]
		public int languageID { get; set; }

		/// <summary>
		/// The ID is stored as given; nothing here limits it to the values documented on the
		/// property.
		/// </summary>
		public VirtualWebAckGetLanguageMessage(int lanID)
		{
			languageID = lanID;
		}
	}

	/// <summary>
	/// 获取环境信息
	/// </summary>
	public class VirtualWebAckGetEnvMessage : WebDataMessage
	{
		/// <summary>
		/// 1 代表产品内部 2 代表生产环境
		/// </summary>
		[JsonProperty]
		public int env { get; set; }

		public VirtualWebAckGetEnvMessage(int _env)
		{
			env = _env;
		}
	}

	/// <summary>
	/// 获取产品类型
	/// </summary>
	public class VirtualWebAckGetProductType : WebDataMessage
	{
		/// <summary>
		/// Robomaster和Tello太空
		/// </summary>
		[JsonProperty]
		public string productType { get; set; }

		public VirtualWebAckGetProductType(string type)
		{
			productType = type;
		}
	}

	/// <summary>
	/// 获取notch高度
	/// </summary>
	public class VirtualWebAckGetNotchHeightMessage : WebDataMessage
	{
		/// <summary>
		/// notch高度
		/// </summary>
		[JsonProperty]
		public int notchHeight { get; set; }

		/// <summary>
		/// The notch height is passed through without scaling or range checks.
		/// </summary>
		public VirtualWebAckGetNotchHeightMessage(int notch)
		{
			notchHeight = notch;
		}
	}

	/// <summary>
	/// 获取小车是否被征招
	/// </summary>
	public class VirtualWebAckGetCarStatusMessage : WebDataMessage
	{
		/// <summary>
		/// 2 被征招
		/// </summary>
		[JsonProperty]
		public int status { get; set; }

		public VirtualWebAckGetCarStatusMessage(int value)
		{
			status = value;
		}
	}

	/// <summary>
	/// 重置新手引导数据模型
	/// </summary>
	public class VirtualWebAckResetNoviceGuideMessage : WebDataMessage
	{
		/// <summary>
		/// 1代表重置成功；2代表重置失败
		/// </summary>
		[JsonProperty]
		public int type { get; set; }

		public VirtualWebAckResetNoviceGuideMessage(int resetType)
		{
			type = resetType;
		}
	}

	/// <summary>
	/// 回复 mainCommandGetListData 数据模型
	/// </summary>
	public class VirtualWebAckGetListDataMessage : WebDataMessage
	{
		[JsonProperty]
		public List<ProgramListModuleParam> list { get; set; }

		/// <summary>
		/// Keeps the caller's list object itself, not a copy, so any change made to that list
		/// before serialization appears in the reply.
		/// </summary>
		public VirtualWebAckGetListDataMessage(List<ProgramListModuleParam> data)
		{
			list = data;
		}
	}

	/// <summary>
	/// 回复 mainCommandDownloadDsp 数据模型
	/// </summary>
	public class VirtualWebAckDownloadDspMessage : WebDataMessage
	{
		[JsonProperty]
		public string guid { get; set; }

		[JsonProperty]
		public string codeType { get; set; }

		/// <summary>
		/// Both strings are stored unchecked; a null value is kept and serialized as null.
		/// </summary>
		public VirtualWebAckDownloadDspMessage(string tempGuid, string tempCodeType)
		{
			guid = tempGuid;
			codeType = tempCodeType;
		}
	}


	/// <summary>
	/// 回复 mainCommandRunBlock 数据模型
	/// </summary>
	public class VirtualWebAckRunBlockMessage : WebDataMessage
	{
		[JsonProperty]
		public string guid { get; set; }

		public VirtualWebAckRunBlockMessage(string tempGuid)
		{
			guid = tempGuid;
		}
	}

	/// <summary>
	/// 回复 mainCommandGetDeviceFirmwareVersion 数据模型
	/// </summary>
	public class VirtualWebAckDeviceFirmwareVersionMessage : WebDataMessage
	{
		[JsonProperty]
		public string firmwareVersion { get; set; }

		public VirtualWebAckDeviceFirmwareVersionMessage(string version)
		{
			firmwareVersion = version;
		}
	}

    /// <summary>
	/// 回复 xx.blockState.push 数据模型
	/// </summary>
    public class VirtualWebBlockStatePushMessage : WebDataMessage
    {
        [JsonProperty]
        public string blockId { get; set; }

        [JsonProperty]
        public int errorCode { get; set; }

        /// <summary>
        /// Pairs a block ID with an integer error code, both passed through unchanged.
        /// </summary>
        public VirtualWebBlockStatePushMessage(string blockId, int errorCode)
        {
            this.blockId = blockId;
            this.errorCode = errorCode;
        }
    }

	/// <summary>
	/// 回复 xx.isLogged 数据模型
	/// </summary>
	public class VirtualWebCheckFeedbackLogMessage : WebDataMessage
	{
		[JsonProperty]
		public bool isLogged { get; set; }

		/// <summary>
		/// Mirrors the feedback log switch state as a boolean.
		/// </summary>
		public VirtualWebCheckFeedbackLogMessage(bool isLogSwitchOn)
		{
			isLogged = isLogSwitchOn;
		}
	}

	/// <summary>
	/// 回复 xx.createProject 数据模型
	/// </summary>
	public class VirtualWebAckCreateDspMessage : WebDataMessage
	{
		[JsonProperty]
		public string guid { get; set; }

		public VirtualWebAckCreateDspMessage(string tempGuid)
		{
			guid = tempGuid;
		}
	}

	/// <summary>
	/// 回复 mainCommandGetAudioNodeList
	/// </summary>
	public class VirtualWebAudioNodeMessage
	{
		[JsonProperty]
		public string AudioName { get; set; }
		[JsonProperty]
		public string AudioId { get; set; }
		[JsonProperty]
		public string AudioLength { get; set; }

		/// <summary>
		/// All three audio fields are plain strings, including the length, so any formatting of the
		/// length is done by the caller.
		/// </summary>
		public VirtualWebAudioNodeMessage(string name, string id, string length)
		{
			this.AudioName = name;
			this.AudioId = id;
			this.AudioLength = length;
		}
	}

	/// <summary>
	/// 回复 mainCommandGetAudioNodeList 数据模型
	/// </summary>
	public class VirtualWebAudioNodeListDataMessage : WebDataMessage
	{
		[JsonProperty]
		public List<VirtualWebAudioNodeMessage> list { get; set; }

		/// <summary>
		/// As with the project list, the caller's list instance is kept by reference.
		/// </summary>
		public VirtualWebAudioNodeListDataMessage(List<VirtualWebAudioNodeMessage> data)
		{
			list = data;
		}
	}

	/// <summary>
	/// 回复 mainCommandGetRecordAudioNodeList
	/// </summary>
	public class VirtualWebRecordAudioNodeMessage
	{
		[JsonProperty]
		public string AudioName { get; set; }
		[JsonProperty]
		public string AudioLength { get; set; }

		public VirtualWebRecordAudioNodeMessage(string name, string length)
		{
			this.AudioName = name;
			this.AudioLength = length;
		}
	}

	/// <summary>
	/// 回复 mainCommandGetRecordAudioNodeList 数据模型
	/// </summary>
	public class VirtualWebRecordAudioListDataMessage : WebDataMessage
	{
		[JsonProperty]
		public List<VirtualWebRecordAudioNodeMessage> list { get; set; }

		public VirtualWebRecordAudioListDataMessage(List<VirtualWebRecordAudioNodeMessage> data)
		{
			list = data;
		}
	}

	/// <summary>
	/// 回复 mainCommandGetAudioPlayProgress 数据模型
	/// </summary>
	public class VirtualWebAudioPlayProgressMessage
	{
		[JsonProperty]
		public int Progress { get; set; }

		/// <summary>
		/// Stores the progress integer without clamping it to any range.
		/// </summary>
		public VirtualWebAudioPlayProgressMessage(int progress)
		{
			Progress = progress;
		}
	}
}
