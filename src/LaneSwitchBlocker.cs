/*
 * Matches a lane switch by from and to lane indices; a fromLaneIndex of -1 matches any switch.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class LaneSwitchBlocker : MonoBehaviour
{
    public int fromLaneIndex = -1;
    public int toLaneIndex = -1;

    /// <summary>
    /// Otherwise both must match exactly: from 1, to 2 matches IsMatch(1, 2) but not IsMatch(2, 1).
    /// </summary>
    public bool IsMatch(int fromLaneIndex, int toLaneIndex)
    {
        if (this.fromLaneIndex == -1)
        {
            return true;
        }
        else
            
        return this.fromLaneIndex == fromLaneIndex && this.toLaneIndex == toLaneIndex; 
    }

}
