using UnityEngine;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// A daily-challenge pickup carrying one letter of the word; it shows the child named after
    /// its letter and hides the other letters.
    /// </summary>
    public class DailyChallengeCompositeObject : MonoBehaviour
    {
        private char _letter;

        public char Letter
        {
            get { return _letter; }
            set
            {
                _letter = value;
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(child.name == value.ToString());
                }
            }
        }
    }
}
