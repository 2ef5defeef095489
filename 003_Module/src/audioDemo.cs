/*
 * Lists the audio clips stored in the project being edited and, in a second panel, the .opus
 * recordings found on disk. Rows are cloned from template objects into the templates' parent. Init
 * and RefreshAudioList fill the audio list from the current project. OpenImportPanel fills the
 * recording list and swaps the panels, and CloseImportPanel swaps them back. Items send
 * RefreshAudioList after a delete, rename or import, which rebuilds the audio list.
 */
using COMMON;
using BRIREREL.Foundations;
using BRIREREL;
using System;
using System.IO;
using Module.LAB;
using UnityEngine;

public class audioDemo : MonoBehaviour
{
    public GameObject mAudioRoot;
    public GameObject mRecordRoot;
    public GameObject mAudioContent;
    public GameObject mRecordContent;
    public GameObject mAudioItem;
    public GameObject mRecordItem;

    void Start()
    {
        mAudioRoot.SetActive(true);
        mRecordRoot.SetActive(false);
        Init();
        EventMachine.Register(LABEventID.RefreshAudioList, RefreshAudioList);
    }

    private void OnDestroy()
    {
        EventMachine.Unregister(LABEventID.RefreshAudioList, RefreshAudioList);
    }

    void Init()
    {
        // With no project being edited, the list stays empty.
        BRIRERELScratchProject _brireRelScratchProject = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject;
        if(_brireRelScratchProject != null)
        {
            foreach (var audio in _brireRelScratchProject.GetAudioDataList())
            {
                var obj = GetAudioItem();
                obj.SetName(audio.AudioNmae);
            }
        }
    }

    audioItem GetAudioItem()
    {
        GameObject go = GameObject.Instantiate(mAudioItem,mAudioItem.transform.parent);
        go.SetActive(true);
        return go.GetComponent<audioItem>();
    }

    recordItem GetRecordItem()
    {
        GameObject go = GameObject.Instantiate(mRecordItem, mRecordItem.transform.parent);
        go.SetActive(true);
        return go.GetComponent<recordItem>();
    }

    public void RefreshAudioList(params object[] args)
    {
        // Skips child 0 and hides the rest; hidden rows remain as children, and each refresh
        // clones new ones.
        for (int i = 1; i < mAudioContent.transform.childCount; i++)
        {
            mAudioContent.transform.GetChild(i).gameObject.SetActive(false);
        }
        BRIRERELScratchProject _brireRelScratchProject = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject;
        if (_brireRelScratchProject != null)
        {
            foreach (var audio in _brireRelScratchProject.GetAudioDataList())
            {
                var obj = GetAudioItem();
                obj.SetName(audio.AudioNmae);
            }
        }
    }

    public void OpenImportPanel()
    {
        for (int i = 1; i < mRecordContent.transform.childCount; i++)
        {
            mRecordContent.transform.GetChild(i).gameObject.SetActive(false);
        }
        // Recordings are read from RecordAudio under the persistent data path; a missing folder
        // gives an empty list.
        DirectoryInfo directoryInfo = new DirectoryInfo(Common.GetPersistentDataPath + "/RecordAudio/");
        FileInfo[] fileInfos = directoryInfo.Exists ? directoryInfo.GetFiles("*.opus") : new FileInfo[0];
        for (int i = 0; i < fileInfos.Length; i++)
        {
            FileInfo fileInfo= fileInfos[i];
            if (File.Exists(fileInfo.FullName))
            {
                var obj = GetRecordItem();
                // Strips ".opus" for display, so "rec_12.opus" shows as "rec_12"; the full path is
                // kept for playing and importing.
                obj.SetFileNameAndPath(fileInfo.Name.Replace(".opus",""), fileInfo.FullName);
            }
        }
        mAudioRoot.SetActive(false);
        mRecordRoot.SetActive(true);
        EventMachine.SendEvent(LABEventID.TestURL);
    }

    public void CloseImportPanel()
    {
        mAudioRoot.SetActive(true);
        mRecordRoot.SetActive(false);
    }


}
