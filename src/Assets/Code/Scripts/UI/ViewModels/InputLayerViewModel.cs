/*
 * Gives a view model an input layer that is pushed when showing finishes and popped when hiding
 * starts. Initialization waits frame by frame until the input footer service exists, then creates
 * the layer, registers actions and runs the base initialization. Subclasses override
 * CreateInputLayer, RegisterActions and OnAction, and a null layer turns off the push and pop.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.GameCoreLib;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class InputLayerViewModel : ViewModel
    {
        public InputLayer InputLayer;

        public InputLayerViewModel()
        {
        }

        public override void OnShowFinished()
        {
            if (InputLayer != null)
                InputLayer.Push();
            base.OnShowFinished();

        }

        public override void OnHideStarted()
        {
            if (InputLayer != null)
                InputLayer.Pop();
            base.OnHideStarted();
        }

        /// <summary>
        /// By default every action is reported as unhandled.
        /// </summary>
        protected virtual bool OnAction(InputAction action, InputState state, bool handled)
        {
            return false;
        }

        protected virtual bool OnNavigate(InputAction action, InputState state, bool handled)
        {
            // Only key down is considered; it returns false when nothing is selected or the
            // selection has no Selectable.
            if (state == InputState.Down)
            {
                var selectedObject = EventSystem.current.currentSelectedGameObject;
                if (selectedObject == null)
                    return false;
                var currentSelectable = selectedObject.GetComponent<Selectable>();
                if (currentSelectable == null)
                    return false;
                Selectable nextSelectable = null;
                
                if (nextSelectable != null)
                    nextSelectable.Select();
                return true;
            }
            return false;
        }

        protected virtual void RegisterActions()
        {
            RegisterDefaultNavigation();
        }

        protected virtual void RegisterDefaultNavigation()
        {
        }

        protected virtual void CreateInputLayer()
        {
            // Builds the layer with the view model's id in the UI group, using the input manager
            // and footer services.
            InputLayer = new InputLayer(id, InputLayerGroup.UI, true, ServiceLocator.GetService<IInputManager>(), ServiceLocator.GetService<IInputFooter>(), PassInputType.KeepAllInput);
        }

        public override IEnumerator InitializeAsync()
        {
            // Yields one frame per check until the footer service exists, because CreateInputLayer
            // passes it to the layer; RegisterActions comes next so that registrations can target
            // the new layer.
            while (ServiceLocator.Instance.GetService<IInputFooter>() == null)
            {
                yield return null;
            }
            CreateInputLayer();
            RegisterActions();
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.InitializeAsync());
        }
    }
}
