/*
 * Shows a progress indicator for asynchronous operations that arrive over the message bus as
 * ShowLoadingIndicatorMessage. The operations are kept in first-in, first-out order, and only the
 * one at the head is displayed. The object turns itself on when an operation is queued and off
 * when the queue empties. Its progress drives both the percentage label and the animator's
 * normalized time, and the animator speed is set to zero so it never plays by itself.
 */
using System.Collections.Generic;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class SimpleLoadingIndicatorViewModel : ViewModel
    {
        public Animator LoadingAnimator;
        public Text ProgressLabel;
        private Queue<IAsyncOp> _operations = new Queue<IAsyncOp>();

        public bool Loading
        {
            get { return _operations.Count > 0; }
        }

        public float Progress
        {
            get
            {
                // An empty queue reports full progress.
                if (_operations.Count == 0)
                    return 1f;
                return _operations.Peek().Progress;
            }
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            base.Initialize(interfaceManager);
            LoadingAnimator.speed = 0f;
            _bus.Subscribe<ShowLoadingIndicatorMessage>(OnShowLoadingIndicatorMessage);
        }

        private void OnShowLoadingIndicatorMessage(ShowLoadingIndicatorMessage obj)
        {
            AddOperation(obj.Operation);
        }

        private void AddOperation(IAsyncOp operation)
        {
            // The same operation queued twice is ignored.
            if (_operations.Contains(operation))
                return;
            _operations.Enqueue(operation);
            gameObject.SetActive(true);
        }

        private void Update()
        {
            if (Loading)
            {
                IAsyncOp task = _operations.Peek();
                // Only the head operation is checked, so an operation that finishes early waits
                // until it reaches the front, and only one operation leaves the queue per frame.
                if (task.IsDone)
                {
                    _operations.Dequeue();
                    if (_operations.Count == 0)
                        gameObject.SetActive(false);
                }

                // Progress is read after any dequeue, so it shows the next operation, or 1 when
                // the queue is empty. For example, 0.456 rounds to 46 and shows "46 %".
                ProgressLabel.text = Mathf.RoundToInt(Progress * 100f) + " %";
                LoadingAnimator.ForceStateNormalizedTime(Progress);
            }
        }
    }
}
