/*
 * Three public handlers each log a distinct message, so a wired UI event can be seen firing.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ButtonTest : MonoBehaviour
{
    public void OnPress()
    {
        Debug.Log("OnPress!");
    }

    public void OnClick()
    {
        Debug.Log("OnClick!");
    }

     public void OnUp()
    {
        Debug.Log("OnUp!");
    }
}
