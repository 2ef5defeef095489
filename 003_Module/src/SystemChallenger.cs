/*
 * MonoBehaviour that declares only Unity's Start and Update callbacks.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;

public class SystemChallenger : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
