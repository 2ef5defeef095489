/*
 * Draws scrolling line graphs on demand. Callers raise ITEventID_Oscillosco with a name and a
 * value, and each distinct name gets its own line, cloned from a template and fed one sample per
 * event. Samples slide left by a fixed step on each push, new samples enter at the right edge, and
 * the oldest drops off once the line holds its maximum count.
 */
using System.Numerics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using COMMON;
using Base.TOOL;
using UnityEngine.UI.Extensions;

namespace Module.InnerTools.View
{
    //示波器
    public class ViewOscilloscope : U3DSingleton<ViewOscilloscope>
    {
        class Oscilloscope
        {
            /// <summary>
            /// Maximum number of points kept; it also divides the width to give the per-push step.
            /// </summary>
            public int _MaxNum;

            public UILineRenderer _Line;

            public List<UnityEngine.Vector2> _Points = new List<UnityEngine.Vector2>();

            /// <summary>
            /// Width and height are captured once at construction, so later resizing of the rect
            /// changes neither the step nor the vertical center.
            /// </summary>
            UnityEngine.Vector2 _Size = new UnityEngine.Vector2();


            public Oscilloscope(UILineRenderer line, Color col, int maxnum)
            {
                _Line = line;
                _Line.color = col;
                _Size.x = _Line.rectTransform.rect.width;
                _Size.y = _Line.rectTransform.rect.height;
                _MaxNum = maxnum;
            }

            public void PushValue(float value)
            {
                for (int i = 0; i < _Points.Count; i++)
                {
                    // Each push moves every point left by width / _MaxNum, e.g. width 200 and
                    // _MaxNum 4 give a step of 50.
                    float posx = _Points[i].x - _Size.x / _MaxNum;
                    float posy = _Points[i].y;
                    _Points[i] = new UnityEngine.Vector2(posx, posy);
                }

                // The new point enters at x = width with y offset by half the height, so a value
                // of 0 sits on the middle line.
                _Points.Add(new UnityEngine.Vector2(_Size.x, value + _Size.y * 0.5f));

                // 删除超出范围的点
                if (_Points.Count > _MaxNum)
                {
                    // Continuing width 200 and _MaxNum 4: the fifth push gives x values 0, 50,
                    // 100, 150, 200, then the point at 0 is removed, leaving 50 to 200.
                    _Points.RemoveAt(0);
                }

                _Line.Points = _Points.ToArray();
            }
        }

        Dictionary<string, Oscilloscope> m_Oscilloscopes = new Dictionary<string, Oscilloscope>();

        #region Unity回调

        void Awake()
        {
            EventMachine.Register(InnerToolsEventID.ITEventID_Oscillosco, OnShowOscilloscope);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(InnerToolsEventID.ITEventID_Oscillosco, OnShowOscilloscope);
        }

        #endregion

        private void OnShowOscilloscope(params object[] args)
        {
            // Two args give name and value, drawn in blue with 512 points. Three args add the
            // point count at index 2. Four args also add a Color at index 3. Any other count is
            // ignored.
            switch (args.Length)
            {
                case 2:
                    ShowOscilloscope((string)args[0], (float)args[1], Color.blue, 512);
                    break;
                case 3:
                    ShowOscilloscope((string)args[0], (float)args[1], Color.blue, (int)args[2]);
                    break;
                case 4:
                    ShowOscilloscope((string)args[0], (float)args[1], (Color)args[3], (int)args[2]);
                    break;
                default:
                    break;
            }
        }

        private void ShowOscilloscope(string name, float value, Color col, int maxnum)
        {
            // Color and point count are used only when a name is first seen; later events for that
            // name just push values.
            if (!m_Oscilloscopes.ContainsKey(name))
            {
                m_Oscilloscopes[name] = new Oscilloscope(CreateOscilloscope(name), col, maxnum);
            }

            m_Oscilloscopes[name].PushValue(value);
        }

        private UnityEngine.UI.Extensions.UILineRenderer CreateOscilloscope(string name)
        {
            // Container/DrawLine is the template; each clone becomes its sibling, named after the
            // line and activated.
            Transform parent = transform.Find("Container/DrawLine");
            GameObject osp = Instantiate(parent.gameObject, parent.parent);
            osp.name = name;
            osp.SetActive(true);

            return osp.GetComponent<UILineRenderer>();
        }
    }
}
