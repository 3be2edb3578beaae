/*
 * Holds an integer key, defaulting to -1, paired with an integer value.
 */
using UnityEngine;
using System.Collections.Generic;//(需要用这个才能使用字典Dictionary)
namespace SODA
{
    public class JOINTINFO
    {
        public int nKey=-1;

        public int nJointValue;
    }
}
