/*
 * Keeps the in-memory catalogue of local dsp projects, keyed by guid, and sends saving, deleting,
 * importing and naming through the code manager. Guide programs go to the guide manager, and
 * skill-slot assignments go to the attribute helper. Awake builds those three helpers, so every
 * other member depends on it having run first. The project dictionary and the skill dictionary are
 * both filled lazily and refilled whenever they are found empty; the skill one is built from the
 * helper's entries looked up in the project dictionary. SaveProject and imports pass titles
 * through GetUnusedTitle because the code manager names each file after its title.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Globalization;
using System;
using System.Text.RegularExpressions;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using System.IO;

namespace COMMON
{
	public class BRIRERELLabManager : Singleton<BRIRERELLabManager>
	{
		/// <summary>
		/// Skill slot key (a skill type's integer value as a string) to project, rebuilt from
		/// helper.SkillItems by SkillProjects.
		/// </summary>
		private Dictionary<string, BRIRERELScratchProject> mSkillProjects;

		private BRIRERELScratchProject mCurrentEditingProject;

		/// <summary>
		/// Backing store for ScratchProjectDictionary, keyed by GuidNum; new and imported projects
		/// are added here before or without being written to disk.
		/// </summary>
		private Dictionary<string, BRIRERELScratchProject> mScratchProjectDict;

		private BRIRERELScratchProjectExtraAttributeHelper helper;

		private BRIRERELScratchGuideManager mGuideManager;

		private BRIRERELScratchCodeManager mCodeManager;

		// 模式配置服务
		public LabEnvironment mLabEnvironment;
		public LabEnvironment mCourseEnvironment;

		private AudioSource mPlayAudioSource;

		void Awake()
		{
			helper = new BRIRERELScratchProjectExtraAttributeHelper();
			var key = GetDspEncryptKey();
			var vector = GetDspEncryptVector();
			mGuideManager = new BRIRERELScratchGuideManager(key, vector);
			mCodeManager = new BRIRERELScratchCodeManager(key, vector);
		}

		private Dictionary<string, BRIRERELScratchProject> ScratchProjectDictionary
		{
			get
			{
				// An empty dictionary counts as not loaded, so every valid .dsp is reread from
				// disk on each access while it is empty, for example after the last project is
				// deleted.
				if (mScratchProjectDict == null)
				{
					mScratchProjectDict = new Dictionary<string, BRIRERELScratchProject>();
				}

				if (mScratchProjectDict.Count != 0)
				{
					return mScratchProjectDict;
				}

				GetDspEncryptKey();
				GetDspEncryptVector();
				mScratchProjectDict = mCodeManager.GetAllLocalProjects();
				return mScratchProjectDict;
			}
		}

		// 获取所有的dsp
		public List<BRIRERELScratchProject> ScratchProjects
		{
			get
			{
				// Times are parsed with en-US formats so the order does not depend on the device
				// culture.
				CultureInfo cultureinfo = CultureInfo.GetCultureInfo("en-US");
				var list = ScratchProjectDictionary.Values.ToList<BRIRERELScratchProject>();
				try
				{
					list.Sort((BRIRERELScratchProject proj1, BRIRERELScratchProject proj2) =>
					{
						// Newest first: proj2 is compared against proj1, so a later ModifyTime
						// sorts earlier.
						return DateTime.Compare(DateTime.Parse(proj2.ModifyTime, cultureinfo.DateTimeFormat), DateTime.Parse(proj1.ModifyTime, cultureinfo.DateTimeFormat));
					});
				}
				catch
				{
					// If any ModifyTime fails to parse, the failure is only logged and the list
					// comes back in whatever order the aborted sort left it.
					Debug.Log("DateTime parse failed");
				}
				return list;
			}
		}

		// 获取所有的python的dsp
		public List<BRIRERELScratchProject> PythonProjects
		{
			get
			{
				var pyList = new List<BRIRERELScratchProject>();
				// ScratchProjects builds and sorts a fresh list on every read, so this filtered
				// list keeps the newest-first order.
				foreach (var project in ScratchProjects)
				{
					if (project.CodeType == DspCodeType.Python)
					{
						pyList.Add(project);
					}
				}
				return pyList;
			}
		}

		// 获取所有的Block的dsp
		public List<BRIRERELScratchProject> BlockProjects
		{
			get
			{
				var blockList = new List<BRIRERELScratchProject>();
				// Same filter as PythonProjects, keeping only Scratch projects.
				foreach (var project in ScratchProjects)
				{
					if (project.CodeType == DspCodeType.Scratch)
					{
						blockList.Add(project);
					}
				}
				return blockList;
			}
		}

		//返回当前编辑的dsp
		public BRIRERELScratchProject CurrentEditingProject
		{
			get
			{
				return mCurrentEditingProject;
			}
			set
			{
				mCurrentEditingProject = value;
			}
		}

		public void SaveProjects()
		{
			GetDspEncryptKey();
			GetDspEncryptVector();
			// Writes every cached project to its title-based file; if the cache was empty, reading
			// it first reloads it from disk.
			mCodeManager.SaveProjects(ScratchProjectDictionary.Values.ToList<BRIRERELScratchProject>());
		}

		public void SaveProject(BRIRERELScratchProject project)
		{
			// Renames before writing so this project's title-named file cannot overwrite another
			// project's; the project's own guid is excluded so an unchanged title is kept.
			project.Title = GetUnusedTitle(project.Title, project.GuidNum);
			mCodeManager.SaveProject(project);
		}

		public void SaveProjectForFTPTemp(BRIRERELScratchProject project, string folderPath)
		{
			// folderPath is joined directly, so it must end with a separator, e.g. /tmp/ftp/ with
			// guid g1 and title Demo gives /tmp/ftp/g1/Demo.dsp.
			var path = folderPath + project.GuidNum + '/';
			var filepath = path + project.Title + ".dsp";
			// Both the subfolder and the file must resolve inside folderPath, so a guid or title
			// whose .. segments climb out raises ArgumentException before anything is created.
			if (!IsInsideFolder(folderPath, path) || !IsInsideFolder(folderPath, filepath))
			{
				throw new ArgumentException("project path is outside the target folder: " + filepath);
			}
			Directory.CreateDirectory(path);
			project.Save(filepath);
		}

		private static bool IsInsideFolder(string folder, string path)
		{
			// Compares fully resolved paths ordinally; the separator appended to the base keeps a
			// sibling such as /data/dsp2 from passing as inside /data/dsp. A null or empty folder
			// means the current directory.
			var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
		}

		public void SaveGuideProjectForFTPTemp(BRIRERELScratchProject project)
		{
			mGuideManager.SaveProjectForFTPTemp(project);
		}

		public void DeleteOldNameProject(BRIRERELScratchProject project)
		{
			// Deletes the file named by title followed directly by guid, if present; see the code
			// manager.
			mCodeManager.DeleteOldNameProject(project);
		}

		public void SaveCurrentProject()
		{
			GetDspEncryptKey();
			GetDspEncryptVector();
			// Unlike SaveProject, the title is not checked against other projects here.
			mCodeManager.SaveProject(CurrentEditingProject);
		}

		public BRIRERELScratchProject NewProject()
		{
			// The new project gets the next free untitled name and is cached but not written to
			// disk; Add throws if its guid is already cached.
			var newPro = mCodeManager.NewProject();
			newPro.Title = GetCurrentUntitleName();
			ScratchProjectDictionary.Add(newPro.GuidNum, newPro);
			return newPro;
		}

		public BRIRERELScratchProject NewProject(string guid)
		{
			// Same as NewProject but with the caller's guid, so a guid already in the cache makes
			// Add throw.
			var newPro = mCodeManager.NewProject();
			newPro.GuidNum = guid;
			newPro.Title = GetCurrentUntitleName();
			ScratchProjectDictionary.Add(newPro.GuidNum, newPro);
			return newPro;
		}

		public BRIRERELScratchProject NewProjectWithContent(string content)
		{
			var newPro = mCodeManager.NewProjectWithContent(content);
			// An invalid parse is returned without being registered, so callers must check IsValid
			// themselves.
			if (!newPro.IsValid())
			{
				return newPro;
			}
			// The copy carries every field except GuidNum; it is stored with the indexer, so an
			// existing entry with the same guid is replaced rather than causing a throw.
			var copyProject = mCodeManager.CopyProject(newPro);
			copyProject.ModifyTime = BRIRERELHelper.GetDateTimeString();
			copyProject.Title = GetUnusedTitle(newPro.Title, copyProject.GuidNum);
			ScratchProjectDictionary[copyProject.GuidNum] = copyProject;
			SaveProject(copyProject);
			return copyProject;
		}

		public void DeleteProject(BRIRERELScratchProject project)
		{
			// The file is located by title alone; see PathForGuid.
			mCodeManager.deleteProjectWithGuid(project.GuidNum, project.Title);
			var key = project.GuidNum;
			if (ScratchProjectDictionary.ContainsKey(key))
			{
				ScratchProjectDictionary.Remove(key);
			}
			//delete in skill
			foreach (var kvp in SkillProjects.Where(kvp => kvp.Value.GuidNum == project.GuidNum).ToList())
			{
				SkillProjects.Remove(kvp.Key);
			}
			helper.UnsetSkill(project.GuidNum);
		}

		public void DeleteProjectFile(BRIRERELScratchProject project)
		{
			// Only the file is removed; the cache and skill slots still hold the project.
			mCodeManager.deleteProjectWithGuid(project.GuidNum, project.Title);
		}

		public BRIRERELScratchProject GetProjectByGuid(string guid)
		{
			GetDspEncryptKey();
			GetDspEncryptVector();
			// Returns null for an unknown guid.
			if (ScratchProjectDictionary.ContainsKey(guid))
			{
				return ScratchProjectDictionary[guid];
			}
			return null;
		}

		public BRIRERELScratchProject GetGuideProjectByName(string name)
		{
			return mGuideManager.GetProjectByName(name);
		}

		public string PathForProject(BRIRERELScratchProject project)
		{
			return mCodeManager.PathForProject(project);
		}

		public BrirerelScratchProjectSkillType SkillTypeForProject(BRIRERELScratchProject project)
		{
			// The first slot holding this guid decides the type, e.g. key "2" gives the type whose
			// value is 2; Normal when there is no slot, and a non-numeric key makes int.Parse
			// throw.
			var list = SkillProjects.Where(kvp => kvp.Value.GuidNum == project.GuidNum).ToList();
			if (list.Count == 0)
			{
				return BrirerelScratchProjectSkillType.Normal;
			}
			return (BrirerelScratchProjectSkillType)int.Parse(list[0].Key);
		}

		//只处理dsp，无效文件直接返回null
		public BRIRERELScratchProject OnReceivedDspFile(string path)
		{
			Debug.Log("lab : receive path before unescape:" + path);
			// The incoming path is URL-escaped, e.g. %20 becomes a space, and must be decoded
			// before File.Exists.
			path = WWW.UnEscapeURL(path);
			Debug.Log("lab : receive path after unescape:" + path);

			var encryKey = GetDspEncryptKey();
			var encryVector = GetDspEncryptVector();
			if (!File.Exists(path))
			{
				Debug.LogError("BRIRERELScratchProject : path:" + path);
				return null;
			}
			var content = File.ReadAllText(path);
			if (string.IsNullOrEmpty(content))
			{
				Debug.LogError("invaild dsp file:" + path);
				return null;
			}

			// Parsed with the stored key and vector; IsValid decides whether the file is accepted.
			var receive_project = new BRIRERELScratchProject(content, encryKey, encryVector);
			if (!receive_project.IsValid())
			{
				Debug.LogError("invaild dsp file:" + path);
				return null;
			}
			//更新时间
			var new_project = receive_project.CopyProject();
			new_project.ModifyTime = BRIRERELHelper.GetDateTimeString();
			//去重
			new_project.Title = GetUnusedTitle(receive_project.Title, new_project.GuidNum);

			Debug.Log("lab: add new project : " + new_project.Title);

			// Add throws ArgumentException if this guid is already cached, and in that case
			// nothing is saved.
			ScratchProjectDictionary.Add(new_project.GuidNum, new_project);

			//保存
			SaveProject(new_project);

			return new_project;
		}

		//技能课//
		public Dictionary<string, BRIRERELScratchProject> SkillProjects
		{
			get
			{
				// Rebuilt from helper.SkillItems whenever empty; slots whose guid is not among the
				// local projects are left out.
				if (mSkillProjects == null)
				{
					mSkillProjects = new Dictionary<string, BRIRERELScratchProject>();
				}

				if (mSkillProjects.Count != 0)
				{
					return mSkillProjects;
				}
				foreach (var item in helper.SkillItems)
				{
					var project = GetProjectByGuid(item.Value.Guid);
					if (project != null)
					{
						mSkillProjects[item.Key] = project;
					}
				}
				return mSkillProjects;
			}
		}

		public BRIRERELScratchProject ProjectBySkillIndex(string index)
		{
			// Null when the slot is empty.
			if (SkillProjects.ContainsKey(index))
			{
				return SkillProjects[index];
			}
			return null;
		}

		public void SetSkillProjectType(BRIRERELScratchProject project, BrirerelScratchProjectSkillType type)
		{
			// Every slot this project holds is freed first, so it ends up in at most the one new
			// slot; Normal stops after this step.
			if (IsSkill(project))
			{
				foreach (var kvp in SkillProjects.Where(kvp => kvp.Value.GuidNum == project.GuidNum).ToList())
				{
					SkillProjects.Remove(kvp.Key);
				}
				helper.UnsetSkill(project.GuidNum);
			}

			if (type == BrirerelScratchProjectSkillType.Normal)
				return;

			// The slot key is the type's integer value as a string, the same form
			// SkillTypeForProject parses; clearing the cache makes the next SkillProjects read
			// rebuild from the helper.
			helper.SetSkillGuidWithIndex(project.GuidNum, ((int)type).ToString());
			helper.Save();
			SkillProjects.Clear();
		}

		public void SaveSkillXml()
		{
			helper.Save();
		}

		public bool IsSkill(BRIRERELScratchProject project)
		{
			// Null is never a skill; otherwise this does a linear scan of the slots by guid.
			if (project == null)
			{
				return false;
			}
			foreach (var kvp in SkillProjects)
			{
				if (kvp.Value.GuidNum == project.GuidNum)
				{
					return true;
				}
			}
			return false;
		}

		public string EncryptedContentForProject(BRIRERELScratchProject project)
		{
			// Returns the stored file's text; see the code manager.
			return mCodeManager.EncryptedContentForProject(project);
		}

		//向导编程
		public void SaveGuideWithName(string name, string scratchDescription)
		{
			GetDspEncryptKey();
			GetDspEncryptVector();
			mGuideManager.SaveGuideWithName(name, scratchDescription);
		}

		public string GetGuideWithName(string name)
		{
			// Empty string when no guide has that name.
			return mGuideManager.ScratchDescriptionWithName(name);
		}

		//工具函数

		//dspEncrypt
		public string GetDspEncryptKey()
		{
			// Read from BRIRERELRoboSecurity's keychain by index; the managers work with the
			// copies taken in Awake.
			return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.DspEncryptKey);
		}

		public string GetDspEncryptVector()

		{
			return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.DspEncryptVector);
		}

		private string GetCurrentUntitleName()
		{
			var title = "未命名-";
			var regString = "^未命名-(\\d+)$";
			// The prefix follows the current language, and the lowest free number is appended,
			// e.g. with Untitled-1 and Untitled-3 present the result is Untitled-2.
			if (Languages.CurrentLanguageType != BRIRERELLanguageType.zh)
			{
				title = "Untitled-";
				regString = "^Untitled-(\\d+)$";
			}

			var number = FindNameNumberWithRegex(regString, "");
			return title + number;
		}

		//生成新的未命名，或者根据目标重命名/粘贴后命名
		//title：待检测的标题，返回可用的标题
		//dismissProjectGuid：被排除的项目,以guid作为依据
		public string GetUnusedTitle(string title, string dismissProjectGuid)
		{

			//检测原名是否被占用
			bool haveSameName = false;
			// A title held only by the dismissed guid counts as free, so a project keeps its own
			// name.
			foreach (var item in ScratchProjectDictionary.Values)
			{
				if (item.GuidNum == dismissProjectGuid)
					continue;

				if (item.Title == title)
				{
					haveSameName = true;
					break;
				}
			}

			//如果没有被占用，直接返回
			if (!haveSameName)
			{
				return title;
			}

			//如果原名被占用，向数组寻找新的可用名称
			string regString = "^" + Regex.Escape(title ?? "") + " \\((\\d+)\\)$";
			// Example: with Demo, Demo (1) and Demo (3) taken, the numbers 1 and 3 are found and
			// Demo (2) is returned; Regex.Escape makes brackets or dots in the title match
			// literally.
			int number = FindNameNumberWithRegex(regString, dismissProjectGuid);


			return title + " (" + number + ")";
		}

		private int FindNameNumberWithRegex(string regString, string dismissProjectGuid)
		{
			// Collects the number in group 1 of each matching title (skipping the dismissed guid)
			// and returns the smallest positive integer not among them; scanning up to max + 1
			// guarantees an answer, which is 1 when nothing matches.
			var max = 0;
			var reg = new Regex(regString);
			var arr = new List<int>();
			foreach (var item in ScratchProjectDictionary.Values)
			{
				if (item.GuidNum == dismissProjectGuid)
					continue;

				var matches = reg.Matches(item.Title);
				if (matches.Count > 0)
				{
					var stringValue = matches[0].Groups[1].Value;
					int intValue = -1;
					try
					{
						// A number too large for int is logged and stays -1, so it is neither
						// recorded nor able to raise max.
						intValue = Int32.Parse(stringValue);
					}
					catch (OverflowException e)
					{
						Debug.LogError("lab : untitle number too large: " + stringValue + " ,error : " + e);
					}
					finally
					{
						if (intValue != -1)
						{
							arr.Add(intValue);
						}
					}

					if (max < intValue)
					{
						max = intValue;
					}
				}
			}
			var unusedInArray = 1;
			for (; unusedInArray <= max + 1; unusedInArray++)
			{
				if (arr.IndexOf(unusedInArray) == -1)
				{
					break;
				}
			}
			return unusedInArray;
		}

		public AudioSource PlayAudio(AudioClip pAudioClip)
		{
			if (mPlayAudioSource == null)
			{
				// One AudioSource is added to this GameObject on first use and then reused, so a
				// new clip cuts off the one playing.
				mPlayAudioSource = gameObject.AddComponent<AudioSource>();
			}

			mPlayAudioSource.clip = pAudioClip;
			mPlayAudioSource.Play();

			return mPlayAudioSource;
		}

		public void StopAudio()
		{
			// Does nothing before the first PlayAudio.
			if (mPlayAudioSource != null)
			{
				mPlayAudioSource.Stop();
			}
		}

		public AudioSource GetAudioSource()
		{
			// Null until PlayAudio has run once.
			return mPlayAudioSource;
		}
	}
}
