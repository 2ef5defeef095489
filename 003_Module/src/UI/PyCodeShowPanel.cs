/*
 * Plays a typewriter effect that reveals a title and a block of Python code in rich-text Text
 * fields while a typing sound loops. StartShow resets the panel, drops comment lines and starts
 * two coroutines. IShowText reveals one visible character per frame and sets isCodeShowOver at the
 * end; IPlayAudioClip repeats the sound until that flag is true. Reset replaces the code Text with
 * a fresh clone of a hidden template and stops both coroutines, so a new show starts from empty
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace UI
{
    public class PyCodeShowPanel : MonoBehaviour
    {

        private Text runningText;
        private Text tittleText;
        private Text codeTextSample;
        private Text codeText;
        private AudioClip codeShowAudioClip;
        private Vector3 AudioPlayPos;

        //css格式控制符
        private readonly string RunningTemplate = "Running...";
        /// <summary>
        /// The title brackets and the block cursor are wrapped in Unity rich-text color tags.
        /// </summary>
        private readonly string tittleTemplate1 = "<color=\"#2FD2EBFF\">[</color> ";
        private readonly string tittleTemplate2 = " <color=\"#2FD2EBFF\">]</color>";
        private readonly string cursorTemplate = "<color=\"#31DDF788\">█</color>";
        //中间变量
        private char currentChar;
        private StringBuilder runningSB;
        private StringBuilder tittleSB;
        private StringBuilder contentSB;
        /// <summary>
        /// False while text is being revealed; the audio loop keeps running only while it stays
        /// false.
        /// </summary>
        private bool isCodeShowOver;
        private void Awake()
        {
            Init();
        }

        void Init()
        {
            runningText = transform.Find("Panel/RunningText").GetComponent<Text>();
            tittleText = transform.Find("Panel/TittleText").GetComponent<Text>();
            codeTextSample = transform.Find("Panel/CodeMask/CodeText").GetComponent<Text>();
            // The sample Text is a hidden template; each Reset clones it into codeText.
            codeTextSample.gameObject.SetActive(false);
            codeShowAudioClip = Resources.Load<AudioClip>("Audio/audio_CodeShow");
            AudioPlayPos = GameObject.Find("UIViewRoot").transform.position;
        }

        public void StartShow(string tittle, string content, float speedPerChar = 0.005f)
        {
            Reset();
            // The appended space, plus the newline the loop below adds to each kept line, pairs
            // with IShowText stopping one character early. For example, "a\n#b" becomes "a\n#b ",
            // the line "#b " is dropped, leaving "a\n", and only "a" is typed.
            content += " ";
            //去掉以#开头的python注释
            //首先对各行切片
            string[] lines = content.Split('\n');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                //忽略以#开头的注释
                if (!lines[i].TrimStart().StartsWith("#"))
                {
                    sb.Append(lines[i] + "\n");
                }
            }
            
            Debug.LogWarning("PyCodeShowPanel:----->content: " + content);
            // IShowText must start first: it clears isCodeShowOver before its first yield, so
            // IPlayAudioClip sees false and keeps looping; in the other order, the flag left true
            // by Reset would end the sound at once.
            StartCoroutine(IShowText(tittle, sb.ToString(), speedPerChar));
            StartCoroutine(IPlayAudioClip());
        }

        IEnumerator IShowText(string tittle, string content, float speed)
        {
            isCodeShowOver = false;
            //重置变量
            runningSB = new StringBuilder();
            tittleSB = new StringBuilder();
            contentSB = new StringBuilder();

            for (int i = 0; i < RunningTemplate.Length; i++)
            {
                currentChar = RunningTemplate[i];
                runningSB.Append(currentChar);
                runningText.text = runningSB.ToString();
                // Each yield return true waits one frame, so the pace is one visible character per
                // frame.
                yield return true;
            }

            for (int i = 0; i < tittle.Length; i++)
            {
                currentChar = tittle[i];
                tittleSB.Append(currentChar);
                // Spaces in the title, and spaces and newlines in the code, are appended without
                // yielding, so whitespace costs no frame.
                if (currentChar != ' ')
                {
                    tittleText.text = tittleTemplate1 + tittleSB + tittleTemplate2;
                    yield return true;
                }
            }

            for (int i = 0; i < content.Length - 1; i++)
            {
                currentChar = content[i];
                contentSB.Append(currentChar);
                if (currentChar != ' ' && currentChar != '\n')
                {
                    // The cursor is drawn only when the index is a multiple of 5, so it flickers
                    // while typing.
                    if (i % 5 == 0)
                    {
                        codeText.text = contentSB.ToString() + cursorTemplate;
                    }
                    else
                    {
                        codeText.text = contentSB.ToString();
                    }
                    // Once the text's preferred height comes within 30 units of the parent's
                    // height, the size fitter is turned on so the Text grows and the ScrollRect
                    // can scroll; it stays on for this clone.
                    if (shouldEnableContentSizeFitter())
                    {
                        codeText.GetComponent<ContentSizeFitter>().enabled = true;
                    }
                    yield return true;
                }
            }
            // The final assignment removes any cursor left from the last frame.
            codeText.text = contentSB.ToString();
            isCodeShowOver = true;
        }
        IEnumerator IPlayAudioClip()
        {
            while (!isCodeShowOver)
            {
                AudioSource.PlayClipAtPoint(codeShowAudioClip, AudioPlayPos);
                yield return new WaitForSeconds(0.65f);
            }
        }

        bool shouldEnableContentSizeFitter()
        {
            if (codeText.GetComponent<ContentSizeFitter>().enabled)
            {
                return false;
            }
            if (codeText.preferredHeight >= codeText.transform.parent.GetComponent<RectTransform>().rect.height - 30f)
            {
                return true;
            }
            return false;
        }

        public void Reset()
        {
            // Reset can run before Awake, so the references are initialised here if missing.
            if (runningText == null)
            {
                Init();
            }
            runningText.text = "";
            tittleText.text = "";


            if (codeText != null)
            {
                Destroy(codeText.gameObject);
            }

            GameObject codeTextObj = GameObject.Instantiate(codeTextSample.gameObject, codeTextSample.transform.parent);
            codeTextObj.transform.localScale = Vector3.one;
            codeTextObj.SetActive(true);
            codeText = codeTextObj.GetComponent<Text>();
            codeText.text = "";

            //重置滚动条
            codeTextObj.transform.parent.GetComponent<ScrollRect>().content = codeTextObj.GetComponent<RectTransform>();
            isCodeShowOver = true;
            // Setting the flag true and stopping coroutines ends any running reveal and sound
            // loop.
            StopAllCoroutines();

        }

    }

}
