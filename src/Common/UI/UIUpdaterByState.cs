/*
 * Keeps at most one GameObject of a serialized array active, chosen by the State index; any value
 * outside the array, such as the initial -1, deactivates all of them, null entries are skipped,
 * and setting the current value again does nothing.
 */
using System;
using UnityEngine;

namespace Common.UI
{
    [Serializable]
    public class UIUpdaterByState
    {
        [SerializeField] private GameObject[] states;
        private int state = -1;
        public GameObject[] States
        {
            get { return states; }
        }

        public int State
        {
            get { return state; }
            set
            {
                if (state == value)
                    return;
                for (int i = 0; i < states.Length; i++)
                {
                    GameObject so = states[i];
                    if (so != null)
                        so.SetActive(i == value);
                }
                state = value;
            }
        }
    }
}
