using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// A box on the box-opening screen: its animator, the point its prize appears at, and the
    /// look of a premium box.
    /// </summary>
    public class BagAnimatorWrapper : MonoBehaviour
    {
        private const string OpenTrigger = "Open";
        private const string OpenedState = "opened";

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private Transform _itemMountPoint;

        [SerializeField]
        private GameObject _premiumDecor;

        public Animator Animator
        {
            get { return _animator; }
        }

        public Transform ItemMountPoint
        {
            get { return _itemMountPoint; }
        }

        /// <summary>
        /// Plays the opening, or puts the box straight into its opened pose.
        /// </summary>
        public void Open(bool instantly)
        {
            if (instantly)
            {
                _animator.Play(OpenedState, 0, 1f);
            }
            else
            {
                _animator.SetTrigger(OpenTrigger);
            }
        }

        public void MakePremium()
        {
            _premiumDecor.SetActive(true);
        }

        public void DePremium()
        {
            _premiumDecor.SetActive(false);
        }
    }
}
