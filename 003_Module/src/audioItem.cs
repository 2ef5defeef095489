/*
 * One row of the project audio list; the shown name is the key used to fetch, delete or rename the
 * clip in the project being edited. Play decodes the stored base64 data and sends it for playback
 * as "opus". Delete and ReName change the project and then ask the list to rebuild.
 */
using COMMON;
using BRIREREL.Foundations;
using Module.LAB;
using System;
using UnityEngine;
using UnityEngine.UI;

public class audioItem : MonoBehaviour
{
    public Text mFileName;
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void SetName(string fileName)
    {
        mFileName.text = fileName;
    }

    public void Play()
    {
        Debug.Log("播放音频");
        string base64String = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.GetAudioDataByFileName(mFileName.text);
        // Null or empty data skips playback; malformed base64 would make Convert.FromBase64String
        // throw FormatException.
        if (!string.IsNullOrEmpty(base64String))
        {
            byte[] dataSource = Convert.FromBase64String(base64String);
            EventMachine.SendEvent(LABEventID.PlayCustomAudio, "opus", dataSource,null);
        }
    }

    public void Delete()
    {
        Debug.Log("删除");
        Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.DeleteAudioByFileName(mFileName.text);
        EventMachine.SendEvent(LABEventID.RefreshAudioList);
    }

    public void ReName()
    {
        Debug.Log("ReName");
        // Renames the clip to the fixed string shown here, whatever its current name.
        Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.ChangeAudioFileName(mFileName.text,"88888888");
        EventMachine.SendEvent(LABEventID.RefreshAudioList);
    }
}
