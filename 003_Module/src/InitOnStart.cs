using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the LoopScrollRect on the same object when it starts: totalCount cells, made afresh.
/// The view sets totalCount first (before its first frame), so the list starts at its size.
/// </summary>
public class InitOnStart : MonoBehaviour
{
    public int totalCount = -1;

    void Start()
    {
        LoopScrollRect loopScrollRect = GetComponent<LoopScrollRect>();
        loopScrollRect.totalCount = totalCount;
        loopScrollRect.RefillCells();
    }
}
