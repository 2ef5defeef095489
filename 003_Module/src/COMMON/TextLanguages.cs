using System;
using UnityEngine;
using UnityEngine.UI;

namespace COMMON
{
    /// <summary>
    /// Shows the text of Key on the Text beside it, again whenever the language changes. A change
    /// callback, once set, is run instead (at once and on every language change), for texts built
    /// from more than one key.
    /// </summary>
    public class TextLanguages : MonoBehaviour
    {
        [SerializeField]
        private string mKey;
        private Action mChangeCallback;

        public string Key
        {
            get { return mKey; }
            set
            {
                mKey = value;
                Refresh();
            }
        }

        public void SetChangeCallback(Action callback)
        {
            mChangeCallback = callback;
            Refresh();
        }

        private void Awake()
        {
            Languages.mListener += Refresh;
        }

        private void Start()
        {
            Refresh();
        }

        private void OnDestroy()
        {
            Languages.mListener -= Refresh;
        }

        private void Refresh()
        {
            if (mChangeCallback != null)
            {
                mChangeCallback();
                return;
            }
            if (string.IsNullOrEmpty(mKey))
            {
                return;
            }
            var text = GetComponent<Text>();
            if (text != null)
            {
                text.text = Languages.GetTextByKey(mKey);
            }
        }
    }
}
