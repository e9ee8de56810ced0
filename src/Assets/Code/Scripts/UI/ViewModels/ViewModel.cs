/*
 * Base screen behaviour: Initialize caches services, stores the interface manager and deactivates
 * the object. InitializeAsync then subscribes to input-type changes, runs InitializeInputType and
 * LocalizeContent, and marks the view initialized. ShowAsync runs InitializeAsync the first time
 * it is needed, then activates the view, selects the default element, gathers its canvas renderers
 * and fades them in. HideAsync fades them out and then deactivates. Subclasses customise this
 * through the virtual hooks, and the fades use unscaled time so they still run while the game's
 * time scale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class ViewModel : MonoBehaviour
    {
        public float FadeTime = 0.4f;
        public string id;
        public Selectable DefaultSelectedElement;
        protected IInputManager _input;
        protected IMessageBus _bus;
        protected IUserInterfaceManager _userInterfaceManager;
        protected ILocalizationService _localizationService;
        private INotificationManager _notifications;
        public List<CanvasRenderer> Subelements = new List<CanvasRenderer>();

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The notification manager is fetched from the service locator on first access and cached.
        /// </summary>
        public INotificationManager Notifications
        {
            get
            {
                if (_notifications == null)
                    _notifications = ServiceLocator.GetService<INotificationManager>();
                return _notifications;
            }
        }

        public static ViewModel Find(string name)
        {
            return ServiceLocator.Instance.GetService<IUserInterfaceManager>().GetViewmodel(name);
        }

        protected bool IsCurrentSelectionValid()
        {
            return IsValidSelection(EventSystem.current.currentSelectedGameObject);
        }

        /// <summary>
        /// A selection counts as valid only if it exists, sits under this view's transform and is
        /// active in the hierarchy.
        /// </summary>
        protected virtual bool IsValidSelection(GameObject gameObject)
        {
            return gameObject != null && gameObject.transform.IsChildOf(transform) && gameObject.activeInHierarchy;
        }

        protected virtual void SelectDefaultElement()
        {
            // Nothing is selected when no default is assigned or the default is not interactable.
            if(DefaultSelectedElement != null && DefaultSelectedElement.IsInteractable())
                DefaultSelectedElement.Select();
        }

        public virtual void OnInputTypeChanged(InputTypeChangedMessage message)
        {
            // Selection is forced only when switching to a controller with nothing selected, so an
            // existing selection is kept.
            if (message.InputType == InputType.Controller && EventSystem.current.currentSelectedGameObject == null)
            {
                SelectDefaultElement();
            }
        }

        public virtual void OnShowStarted()
        {
        }

        public virtual void OnShowFinished()
        {
            SelectDefaultElement();
        }

        public virtual void OnHideStarted()
        {
        }

        public virtual void OnHideFinished()
        {
        }

        /// <summary>
        /// Collects only renderers whose nearest ViewModel is this one, so renderers belonging to
        /// nested view models are left to their own fades. Renderers on inactive objects are not
        /// found.
        /// </summary>
        public virtual void UpdateSubelements()
        {
            Subelements.Clear();
            CanvasRenderer[] renderers = GetComponentsInChildren<CanvasRenderer>();
            foreach (CanvasRenderer renderer in renderers)
            {
                if (renderer.GetComponentInParent<ViewModel>() == this)
                    Subelements.Add(renderer);
            }
        }

        protected virtual IEnumerator FadeIn()
        {
            float t = 0f;
            // Alpha is t divided by FadeTime. With FadeTime 0.4 and a first frame of 0.1 s, alpha
            // is 0.25. A FadeTime of zero or less skips the loop, which avoids dividing by zero,
            // and the final pass sets alpha to 1.
            while (FadeTime > 0 && t < FadeTime)
            {
                t = Mathf.Clamp(t + Time.unscaledDeltaTime, 0, FadeTime);
                foreach (CanvasRenderer associate in Subelements)
                {
                    associate.SetAlpha(t / FadeTime);
                }
                yield return null;
            }
            foreach (CanvasRenderer associate in Subelements)
            {
                associate.SetAlpha(1f);
            }
        }

        protected virtual IEnumerator FadeOut()
        {
            float t = FadeTime;
            while (t > 0f)
            {
                // The clamp lets t land exactly on 0, which ends the loop. Alpha then falls from 1
                // to 0 over FadeTime.
                t = Mathf.Clamp(t - Time.unscaledDeltaTime, 0, FadeTime);
                foreach (CanvasRenderer associate in Subelements)
                {
                    associate.SetAlpha(t / FadeTime);
                }
                yield return null;
            }
            foreach (CanvasRenderer associate in Subelements)
            {
                associate.SetAlpha(0f);
            }
        }

        public virtual IEnumerator ShowAsync()
        {
            if (!IsInitialized)
            {
                // Initialization runs only until IsInitialized is set at the end of
                // InitializeAsync, so later shows skip it.
                yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(InitializeAsync());
            }

            // The object is activated before UpdateSubelements because GetComponentsInChildren
            // skips inactive objects.
            gameObject.SetActive(true);
            SelectDefaultElement();
            UpdateSubelements();
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(FadeIn());
        }

        public virtual IEnumerator HideAsync()
        {
            // Renderers are gathered again because children may have changed since the view was
            // shown.
            UpdateSubelements();
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(FadeOut());
            gameObject.SetActive(false);
        }

        protected virtual void InitializeInputType(InputType type)
        {
        }

        public virtual void Initialize(IUserInterfaceManager interfaceManager)
        {
            _input = ServiceLocator.GetService<IInputManager>();
            _bus = ServiceLocator.GetService<IMessageBus>();
            _localizationService = ServiceLocator.GetService<ILocalizationService>();
            _userInterfaceManager = interfaceManager;
            // Every view starts hidden until ShowAsync activates it.
            gameObject.SetActive(false);
        }

        public virtual IEnumerator InitializeAsync()
        {
            // Waits until Initialize has stored the interface manager. _bus and _input are set in
            // that same call.
            while (_userInterfaceManager == null)
            {
                yield return null;
            }

            // Subscribing here instead of in Initialize means each view subscribes on its first
            // show, not at startup.
            _bus.Subscribe<InputTypeChangedMessage>(OnInputTypeChanged);
            InitializeInputType(_input.InputType);
            LocalizeContent();
            IsInitialized = true;
        }

        protected string Localize(string locaKey, string @default)
        {
            return _localizationService.LocalizeString(locaKey, @default);
        }

        public void RefreshLocalization()
        {
            // Reruns the subclass's localization without going through initialization again.
            LocalizeContent();
        }

        protected virtual void LocalizeContent()
        {
        }

        public void PlayUISound(UISoundType type)
        {
            ServiceLocator.GetService<ISoundManager>().PlayUISound(type);
        }
    }
}
