/*
 * Stores guide programs, each kept as a Scratch project saved as <name>.dsp in guide_projects
 * under the persistent data path and cached by that name. The cache loads every valid file on
 * first use and again whenever it is empty. A lookup by an unknown name puts a blank project in
 * the cache, and saving writes the named project with the key and vector given at construction.
 * Write paths are checked to stay inside the guide folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;

namespace COMMON
{
	public class BRIRERELScratchGuideManager
	{
		public static string DspPath = "guide_projects/";
		public string mEncryptKey;
		public string mEncryptVector;
		private string mFolderPath = Common.GetPersistentDataPath + '/' + DspPath;
		/// <summary>
		/// Guide name, i.e. the file name without .dsp, to project.
		/// </summary>
		private Dictionary<string, BRIRERELScratchProject> mGuideProjects;
		public BRIRERELScratchGuideManager(string encryptKey, string encryptVector)
		{
			mEncryptKey = encryptKey;
			mEncryptVector = encryptVector;
		}

		public Dictionary<string, BRIRERELScratchProject> Guides
		{
			get
			{
				if (mGuideProjects == null)
				{
					mGuideProjects = new Dictionary<string, BRIRERELScratchProject>();
				}

				if (mGuideProjects.Count != 0)
				{
					return mGuideProjects;
				}
				mGuideProjects = GetAllLocalGuides(mEncryptKey, mEncryptVector);
				return mGuideProjects;
			}
		}

		public BRIRERELScratchProject GetProjectByName(string name)
		{
			BRIRERELScratchProject project = null;
			// An unknown name gets a blank project that is cached but not written, so later
			// lookups return that same object.
			if (Guides.ContainsKey(name))
			{
				project = Guides[name];
			}
			else
			{
				project = new BRIRERELScratchProject();
				Guides.Add(name, project);
			}
			return project;
		}

		public void SaveGuideWithName(string name, string scratchDescription)
		{
			BRIRERELScratchProject project = null;
			// Reading Guides first also creates the guide folder, which the save below needs.
			if (Guides.ContainsKey(name))
			{
				project = Guides[name];
			}
			else
			{
				project = new BRIRERELScratchProject();
				Guides.Add(name, project);
			}
			project.Title = name;
			project.CodeType = DspCodeType.Scratch;
			project.ScratchDescription = scratchDescription;
			project.SaveWithAesEncrypt(PathGuideWithName(name), mEncryptKey, mEncryptVector);
		}

		public void SaveProjectForFTPTemp(BRIRERELScratchProject project)
		{
			var path = mFolderPath + project.GuidNum + '/';
			var filepath = path + project.Title + ".dsp";
			if (!IsInsideFolder(mFolderPath, path) || !IsInsideFolder(mFolderPath, filepath))
			{
				throw new ArgumentException("project path is outside the guide folder: " + filepath);
			}
			Directory.CreateDirectory(path);
			project.Save(filepath);
		}

		public string ScratchDescriptionWithName(string name)
		{
			var scratchDesc = "";
			// Empty when the name is unknown.
			if (Guides.ContainsKey(name))
			{
				scratchDesc = Guides[name].ScratchDescription;
			}
			return scratchDesc;
		}

		private Dictionary<string, BRIRERELScratchProject> GetAllLocalGuides(string encryptKey, string encryptVector)
		{
			UnityEngine.Debug.Log("DSP:dsp project path:" + mFolderPath);
			if (!Directory.Exists(mFolderPath))
			{
				Directory.CreateDirectory(mFolderPath);
			}
			var directory = new DirectoryInfo(mFolderPath);
			var result = new Dictionary<string, BRIRERELScratchProject>();
			//遍历获取所有dsp文件
			foreach (var file in directory.GetFiles("*.dsp"))
			{
				//尝试读取dsp
				if (!File.Exists(file.FullName))
				{
					UnityEngine.Debug.LogError("BRIRERELScratchProject : path:" + file.FullName);
					continue;
				}
				var dspContent = File.ReadAllText(file.FullName);
				var project = new BRIRERELScratchProject(dspContent, encryptKey, encryptVector);
				if (!project.IsValid())
				{
					UnityEngine.Debug.LogError("lab:invalid dsp file : " + file.FullName);
				}
				else
				{
					// Keys come from file names, which cannot repeat within one folder.
					result.Add(Path.GetFileNameWithoutExtension(file.Name), project);
				}
			}

			return result;
		}

		private string PathGuideWithName(string name)
		{
			// Example: name intro gives <persistent>/guide_projects/intro.dsp; a name that escapes
			// the folder throws.
			var path = mFolderPath + name + ".dsp";
			if (!IsInsideFolder(mFolderPath, path))
			{
				throw new ArgumentException("guide path is outside the guide folder: " + path);
			}
			return path;
		}

		private static bool IsInsideFolder(string folder, string path)
		{
			var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
		}
	}

}
