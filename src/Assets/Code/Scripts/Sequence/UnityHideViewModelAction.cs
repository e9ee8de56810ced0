/*
 * Hides the view model named by ViewModelId through a coroutine and finishes once its hide
 * animation has completed, or at once if no such view model exists.
 */
using System.Collections;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityHideViewModelAction : HideViewModelAction
    {
        protected override void Start()
        {
            base.Start();

            ServiceLocator.GetService<ICoroutineRoot>().RunAsync(HideViewModelAsync());
        }

        private IEnumerator HideViewModelAsync()
        {
            var vm = ServiceLocator.GetService<IUserInterfaceManager>().GetViewmodel(ViewModelId);
            if (vm != null)
            {
                // Waiting on the nested coroutine keeps Done false until HideAsync has run to its
                // end.
                yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(vm.HideAsync());
            }
            Done = true;
        }
    }
}
