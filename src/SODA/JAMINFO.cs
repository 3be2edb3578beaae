/*
 * Pairs a map key given to the constructor with a flag and a float sort value.
 */
using UnityEngine;

namespace SODA {
    public class JAMINFO {
        public int m_nkey = -1;
        public bool m_bWaitGrowJamFlag;
        public float m_fSortJamValue;

        public JAMINFO(int key) {
            m_nkey = key;
        }
    }
}
