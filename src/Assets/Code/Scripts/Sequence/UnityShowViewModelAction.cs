/*
 * Shows the view model named by ViewModelId through a coroutine and finishes once its show
 * animation has completed, or at once if no such view model exists.
 */
using System.Collections;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityShowViewModelAction : ShowViewModelAction
    {
        protected override void Start()
        {
            base.Start();

            ServiceLocator.GetService<ICoroutineRoot>().RunAsync(ShowViewModelAsync());
        }

        private IEnumerator ShowViewModelAsync()
        {
            var vm = ServiceLocator.GetService<IUserInterfaceManager>().GetViewmodel(ViewModelId);
            if (vm != null)
            {
                // Waiting on the nested coroutine keeps Done false until ShowAsync has run to its
                // end.
                yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(vm.ShowAsync());
            }
            Done = true;
        }
    }
}
