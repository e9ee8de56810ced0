/*
 * Checks that notifications added while the manager is blocked for initialization stay hidden.
 * Once unblocked, they show one at a time, the lower priority number first, pausing the game and
 * putting a Notification input layer on top until their buttons remove them. The test builds only
 * the part of the GUI root the manager uses and queues two notifications, each with one Ok button.
 * It waits for the input footer and the Notification view model to be registered, then removes the
 * block and clicks through. Values are captured along the way and asserted together at the end,
 * and Dispose resets the player loop.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace BlackMirror.Tests.Services
{
    public class NotificationManagerTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void OnceUnblockedTheMostUrgentNotificationIsShownAndPausesTheGameUntilItsButtonsRemoveThem()
        {
            GameStart.Start();
            var view = BuildGuiWithNotificationView();
            var notifications = ServiceLocator.GetService<INotificationManager>();
            var timeScale = ServiceLocator.GetService<ITimeScaleManager>();
            var input = (InputManager)ServiceLocator.GetService<IInputManager>();
            var answered = new List<string>();
            // Added before the GUI services exist, in the reverse of the order they are expected
            // to show: priority 50 first, then 25.
            notifications.AddNotification(Question(notifications, 50, "notification_continue", "Continue?", answered));
            notifications.AddNotification(Question(notifications, 25, "notification_save_error", "The game could not be saved", answered));
            // Waits for the services the notification view needs. The two extra frames give a
            // blocked manager the chance to pause or show something, which the next line rules
            // out.
            Frames.Until(() => ServiceLocator.GetService<IInputFooter>() != null && ServiceLocator.GetService<IUserInterfaceManager>().GetViewmodel("Notification") != null);
            Frames.Run(2);
            var pausedWhileBlocked = timeScale.IsPaused(PauseCause.None);

            // Lifting the Initialization block must show the most urgent notification within this
            // call, since its description is read without running a frame.
            notifications.RemoveBlockCause(BlockCause.Initialization);
            var firstShown = view.Description;
            var pausedWhileShown = timeScale.IsPaused(PauseCause.None);
            // While a notification is shown, the top input layer has to belong to the Notification
            // group.
            var topLayerWhileShown = input.Peek().Group;
            // The click runs the result's handler, which records the key and removes the
            // notification; the frame run in ClickFirstButton lets the next one take its place.
            ClickFirstButton(view);
            var secondShown = view.Description;
            ClickFirstButton(view);

            Assert.False(pausedWhileBlocked);
            Assert.Equal("The game could not be saved", firstShown);
            Assert.True(pausedWhileShown);
            Assert.Equal(InputLayerGroup.Notification, topLayerWhileShown);
            Assert.Equal("Continue?", secondShown);
            // Answers arrive in the order shown: the save error (25) before continue (50).
            Assert.Equal(new List<string> { "notification_save_error", "notification_continue" }, answered);
            // Once both notifications are removed, the view is inactive again, the pause is lifted
            // and the Notification layer is gone.
            Assert.False(view.gameObject.activeSelf);
            Assert.False(timeScale.IsPaused(PauseCause.None));
            Assert.NotEqual(InputLayerGroup.Notification, input.Peek().Group);
        }

        // One "Ok" button that removes the notification, as the game's error notifications have.
        private static Notification Question(INotificationManager notifications, int priority, string locaKey, string text, List<string> answered)
        {
            // The handler refers to the notification it removes, so the result is created after
            // the Notification and then added to its list.
            var results = new List<NotificationResult>();
            var notification = new Notification(priority, results, locaKey, text);
            results.Add(new NotificationResult(InputAction.UISubmit, "loc_okay", "Ok", (action, state, handled) =>
            {
                answered.Add(locaKey);
                notifications.RemoveNotification(notification);
                return true;
            }));
            return notification;
        }

        private static void ClickFirstButton(NotificationViewModel view)
        {
            // ButtonParent starts empty, so any Button found under it is one the view added for a
            // result.
            view.ButtonParent.GetComponentInChildren<Button>().onClick.Invoke();
            Frames.Run(1);
        }

        // The part of the GUI scene (engine content, not shipped) that the notification manager shows its notifications in.
        private static NotificationViewModel BuildGuiWithNotificationView()
        {
            // GUIRoot holds an EventSystem, a screen camera with color correction and blur
            // effects, and an input footer whose elements go under its own transform.
            var root = new GameObject("GUIRoot");
            root.AddComponent<EventSystem>();
            var screenCamera = new GameObject("UIScreenCamera");
            screenCamera.transform.SetParent(root.transform);
            screenCamera.AddComponent<Camera>();
            screenCamera.AddComponent<ColorCorrectionCurves>();
            screenCamera.AddComponent<BlurOptimized>();
            var footer = new GameObject("InputFooter", typeof(RectTransform));
            footer.transform.SetParent(root.transform);
            footer.AddComponent<InputFooter>().FooterElementParent = (RectTransform)footer.transform;

            var viewObject = new GameObject("Notification", typeof(RectTransform));
            // The view starts inactive, which is also what the test expects at the end.
            viewObject.SetActive(false);
            viewObject.transform.SetParent(root.transform);
            var view = viewObject.AddComponent<NotificationViewModel>();
            view.id = "Notification";
            view.Label = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
            view.Label.transform.SetParent(viewObject.transform);
            view.ButtonParent = (RectTransform)new GameObject("Buttons", typeof(RectTransform)).transform;
            view.ButtonParent.SetParent(viewObject.transform);
            var buttonPrefab = new GameObject("Button", typeof(RectTransform));
            view.ButtonPrefab = buttonPrefab.AddComponent<Button>();
            // The button prefab carries a child Text for the result's label.
            new GameObject("Text", typeof(RectTransform)).AddComponent<Text>().transform.SetParent(buttonPrefab.transform);
            return view;
        }
    }
}
