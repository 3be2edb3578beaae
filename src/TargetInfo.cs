/*
 * One target's key, image path, required count and collected count.
 */
using UnityEngine;

public class TargetInfo 
{
    public string key;
    public string targetImagePath;
    public int targetCount;
    public int collectCount;
}
