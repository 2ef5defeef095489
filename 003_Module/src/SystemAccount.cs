/*
 * Supplies the start, stop and update methods required by LOGIC.ISystem.
 */
using UnityEngine;

public class SystemAccount : LOGIC.ISystem
{
    public void start()
    {
        
    }

    public void stop()
    {
        
    }

    public void update()
    {
        
    }
}
