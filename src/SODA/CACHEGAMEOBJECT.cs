/*
 * A pooled game object and a flag telling whether it is in use.
 */
using UnityEngine;

namespace SODA
{
    public class CACHEGAMEOBJECT
    {
        public bool bUsed;

        public GameObject go;
    }
}
