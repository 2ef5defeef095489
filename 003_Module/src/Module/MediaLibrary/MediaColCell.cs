using System.Collections.Generic;
using BRIREREL.Foundations;
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.MediaLibrary
{
    /// <summary>
    /// One day of the media list (a cell of the view's vertical loop list): the day's date, and a
    /// MediaSingleCell for each of its media under Grid. Index is the day's place in
    /// MediaDataBase.MediaDayLists. A delete takes the deleted media out of its day and out of the
    /// database; the day's cells are then made again, or the day goes when it is empty.
    /// </summary>
    public class MediaColCell : MonoBehaviour
    {
        public int Index;
        private MediaDayList mDay;
        private readonly List<GameObject> mCells = new List<GameObject>();

        private void OnEnable()
        {
            EventMachine.Register(MediaLibraryEvent.Event_DeleteMediaUI, OnDeleteMediaUI);
        }

        private void OnDisable()
        {
            EventMachine.Unregister(MediaLibraryEvent.Event_DeleteMediaUI, OnDeleteMediaUI);
        }

        private void ScrollCellIndex(int idx)
        {
            name = "Day " + idx;
            Index = idx;
            mDay = Singleton<MediaDataBase>.Instance.MediaDayLists[idx];
            transform.Find("DateText").GetComponent<Text>().text = mDay.dayTime.ToString("yyyy-MM-dd");
            MakeCells();
        }

        private void ScrollCellReturn()
        {
            ClearCells();
            mDay = null;
        }

        private void MakeCells()
        {
            ClearCells();
            Transform grid = transform.Find("Grid");
            for (int i = 0; i < mDay.mediaList.Count; i++)
            {
                GameObject cell = ResourceManager.Instance.GetObjectFromPool("MediaSingleCell");
                cell.transform.SetParent(grid, false);
                mCells.Add(cell);
                cell.SendMessage("ScrollCellIndex", i);
                cell.GetComponent<MediaSingleCell>().LoadImageTexture();
            }
        }

        private void ClearCells()
        {
            foreach (GameObject cell in mCells)
            {
                cell.SendMessage("ScrollCellReturn");
                ResourceManager.Instance.ReturnObjectToPool(cell);
            }
            mCells.Clear();
        }

        /// <summary>
        /// Days are handled in list order (each registers as it is made), so a day's Index already
        /// counts the earlier days that went.
        /// </summary>
        private void OnDeleteMediaUI(params object[] args)
        {
            if (mDay == null)
            {
                return;
            }
            MediaDataBase dataBase = Singleton<MediaDataBase>.Instance;
            List<MediaEntity> deleted = mDay.mediaList.FindAll(((List<MediaEntity>)args[0]).Contains);
            mDay.mediaList.RemoveAll(deleted.Contains);
            dataBase.MediaEntities.RemoveAll(deleted.Contains);
            if (mDay.mediaList.Count == 0)
            {
                dataBase.MediaDayLists.Remove(mDay);
                ScrollCellReturn();
                gameObject.SetActive(false);
                return;
            }
            Index = dataBase.MediaDayLists.IndexOf(mDay);
            if (deleted.Count > 0)
            {
                MakeCells();
            }
        }
    }
}
