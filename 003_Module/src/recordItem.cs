/*
 * One row of the recordings list, holding a file's display name and full path. Play reads the
 * whole file and sends its bytes for playback. Import reads the file, base64-encodes it and adds
 * it to the project being edited as an opus node, using a time string parsed from the name. It
 * then asks the audio list to rebuild.
 */
using COMMON;
using BRIREREL.Foundations;
using BRIREREL;
using System;
using Module.LAB;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class recordItem : MonoBehaviour
{
    public Text mFileName;
    string mPath = "";
    void Start()
    {
        
    }

    public void SetFileNameAndPath(string name,string path)
    {
        mFileName.text = name;
        mPath = path;
    }

    public void Play()
    {
        Debug.Log("播放音频");
        if (!string.IsNullOrEmpty(mPath))
        {
            // An empty path skips playback; FileMode.Open throws if the file no longer exists.
            FileStream fs = new FileStream(mPath, FileMode.Open);
            byte[] bt = new byte[fs.Length];
            fs.Read(bt, 0, (int)fs.Length);
            fs.Close();
            // Unlike audioItem.Play, no format string is passed with the bytes.
            EventMachine.SendEvent(LABEventID.PlayCustomAudio, bt, null);
        }
    }

    public void Import()
    {
        BRIRERELScratchProject brireRelScratchProject = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject;
        string str_dir = mPath;

        if(!string.IsNullOrEmpty(mPath))
        {
            FileStream fs = new FileStream(str_dir, FileMode.Open);
            byte[] bt = new byte[fs.Length];
            fs.Read(bt, 0, (int)fs.Length);
            fs.Close();
            brireRelScratchProject.AddAudioNode(mFileName.text, "opus",GetTimeFromFileName(mFileName.text), Convert.ToBase64String(bt));
        }
        // The refresh is sent even when the path is empty and nothing was added.
        EventMachine.SendEvent(LABEventID.RefreshAudioList);
    }

    private string GetTimeFromFileName(string filename)
    {
        // Takes the part after the last slash and before the last dot, when that part is
        // non-empty. For "a/b_7.opus", the slash is at 1 and the dot at 5, giving "b_7". For
        // "rec_12", with neither character, the name is kept whole.
        string fileName = filename.Replace('\\','/');
        int pos1 = fileName.LastIndexOf('/');
        int pos2 = fileName.LastIndexOf('.');
        if (pos2 - pos1 - 1 > 0)
        {
            fileName = fileName.Substring(pos1 + 1, pos2 - pos1 - 1);
        }


        string result = "1";
        int pos = fileName.IndexOf('_');
        // Returns "1" when there is no underscore, the name starts with one, or it ends with one;
        // otherwise it returns everything after the first underscore, so "rec_12" gives "12".
        if (pos <= 0 || pos + 1 >= fileName.Length)
        {
            return result;
        }
        else
        {
            result = fileName.Substring(pos + 1);
            return result;
        }

        
    }
}
