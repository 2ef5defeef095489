/*
 * Reads, writes and deletes dsp project files in the dsp_projects folder under the persistent data
 * path, using the key and vector it was constructed with. Each project's main file is named after
 * its title alone, so the folder holds one file per distinct title, and each method that builds a
 * path from a title checks it against the folder. Loading scans only the top level of the folder,
 * so the per-guid subfolders written by SaveProjectForFTPTemp are not loaded back.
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
	public class BRIRERELScratchCodeManager
	{
		public static string DspPath = "dsp_projects/";
		public string mEncryptKey;
		public string mEncryptVector;
		/// <summary>
		/// Fixed at construction from DspPath, so changing DspPath later only affects managers
		/// created afterwards.
		/// </summary>
		private string mFolderPath = Common.GetPersistentDataPath + '/' + DspPath;
		public BRIRERELScratchCodeManager(string encryptKey, string encryptVector)
		{
			mEncryptKey = encryptKey;
			mEncryptVector = encryptVector;
		}

		public Dictionary<string, BRIRERELScratchProject> GetAllLocalProjects()
		{
			Debug.Log("DSP:dsp project path:" + mFolderPath);
			// The folder is created if needed; invalid files are only logged, and when two files
			// share a guid the first one listed wins.
			Directory.CreateDirectory(mFolderPath);
			var directory = new DirectoryInfo(mFolderPath);
			var result = new Dictionary<string, BRIRERELScratchProject>();
			//遍历获取所有dsp文件
			foreach (var file in directory.GetFiles("*.dsp"))
			{
				//尝试读取dsp
				if (!File.Exists(file.FullName))
				{
					Debug.LogError("BRIRERELScratchProject : path:" + file.FullName);
					continue;
				}
				var dspContent = File.ReadAllText(file.FullName);
				var project = new BRIRERELScratchProject(dspContent, mEncryptKey, mEncryptVector);
				if (!project.IsValid())
				{
					Debug.LogError("lab:invalid dsp file : " + file.FullName);
				}
				else if (!result.ContainsKey(project.GuidNum))
				{
					result.Add(project.GuidNum, project);
				}
			}

			return result;
		}

		public void SaveProjects(List<BRIRERELScratchProject> list)
		{
			//list 为空，返回
			if (list == null)
			{
				return;
			}
			//创建目录
			Directory.CreateDirectory(mFolderPath);
			//项目存储
			foreach (var item in list)
			{
				item.SaveWithAesEncrypt(PathForProject(item), mEncryptKey, mEncryptVector);
			}
		}

		//保存当前项目
		public void SaveProject(BRIRERELScratchProject project)
		{
			// Does not create the folder; it exists once GetAllLocalProjects or SaveProjects has
			// run.
			project.SaveWithAesEncrypt(PathForProject(project), mEncryptKey, mEncryptVector);
		}

		public void SaveProjectForFTPTemp(BRIRERELScratchProject project)
		{
			// Written with Save into a subfolder named by guid, with the file named by title.
			var path = mFolderPath + project.GuidNum + '/';
			var filepath = path + project.Title + ".dsp";
			if (!IsInsideFolder(mFolderPath, path) || !IsInsideFolder(mFolderPath, filepath))
			{
				throw new ArgumentException("project path is outside the project folder: " + filepath);
			}
			Directory.CreateDirectory(path);
			project.Save(filepath);
		}

		public void DeleteOldNameProject(BRIRERELScratchProject project)
		{
			// Title and guid are joined with nothing between, e.g. Demo and abc give Demoabc.dsp;
			// a path outside the folder is skipped silently instead of throwing.
			var path = mFolderPath + project.Title + project.GuidNum + ".dsp";
			if (!IsInsideFolder(mFolderPath, path))
			{
				return;
			}
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		public BRIRERELScratchProject NewProject()
		{
			return new BRIRERELScratchProject();
		}

		public BRIRERELScratchProject CopyProject(BRIRERELScratchProject project)
		{
			// Only the listed fields are copied; GuidNum stays as the new instance sets it.
			return new BRIRERELScratchProject()
			{
				Creeator = project.Creeator,
				CreatDate = project.CreatDate,
				ModifyTime = project.ModifyTime,
				FirmwareDependencyVersion = project.FirmwareDependencyVersion,
				Title = project.Title,
				CodeType = project.CodeType,
				AppMinVersion = project.AppMinVersion,
				AppMaxVersion = project.AppMaxVersion,
				PythonCode = project.PythonCode,
				ScratchDescription = project.ScratchDescription,
				AudioListContent = project.AudioListContent
			};
		}

		public BRIRERELScratchProject NewProjectWithContent(string content)
		{
			return new BRIRERELScratchProject(content, mEncryptKey, mEncryptVector);
		}


		public void deleteProjectWithGuid(string guid, string title)
		{
			//确定要删除的文件
			var path = PathForGuid(guid, title);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		//获取path
		public string PathForGuid(string guid, string title)
		{
			// Example: title Demo gives <persistent>/dsp_projects/Demo.dsp, while a title like
			// ../x resolves outside the folder and throws ArgumentException.
			var path = mFolderPath + title + ".dsp";
			if (!IsInsideFolder(mFolderPath, path))
			{
				throw new ArgumentException("project path is outside the project folder: " + path);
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

		public string PathForProject(BRIRERELScratchProject project)
		{
			if (project != null)
			{
				return PathForGuid(project.GuidNum, project.Title);
			}
			return null;
		}

		public string EncryptedContentForProject(BRIRERELScratchProject project)
		{
			if (project == null)
			{
				return "";
			}
			// File.ReadAllText throws if this project has not been saved yet.
			var content = File.ReadAllText(PathForProject(project));
			return content;
		}
	}

}
