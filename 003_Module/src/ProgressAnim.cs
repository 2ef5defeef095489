/*
 * Steps a light object through six fixed positions, one every 0.2 seconds, giving a moving-dot
 * progress animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressAnim : MonoBehaviour
{
    public GameObject light;
    int index = 0;
   
    Vector3[] mLightPos = new Vector3[]
    {
        new Vector3(-78,-20,0),
        new Vector3(-52,-20,0),
        new Vector3(-26,-20,0),
        new Vector3(0,-20,0),
        new Vector3(26,-20,0),
        new Vector3(52,-20,0)
    };
    
    void Start()
    {
        InvokeRepeating("Updatapos", 0.2f, 0.2f);
    }

    void Updatapos()
    {
        // Wraps from 5 back to 0; the first step shows position 1, so position 0 only appears
        // after a full cycle.
        index++;
        index = index % 6;
        light.transform.localPosition = mLightPos[index];
    }
}
