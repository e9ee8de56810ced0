using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace BlackMirror.Tests.Input
{
    // What the engine gives the input tests: the parts of the GUI scene (engine content, not shipped) that the input layers
    // and the controls menu use, and the player's key presses and pointer events.
    internal static class InputScene
    {
        // The event system and the input footer, which registers itself as IInputFooter in its Start, one frame later.
        public static InputFooter CreateFooter(Transform parent = null)
        {
            // Pointer builds its event data on EventSystem.current, so the event system is created
            // first.
            new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(parent, false);
            var element = Prefab<Image>("FooterElement");
            // Each footer element copy needs a Text child named "Description".
            Add<Text>(element.transform, "Description");

            var footer = Add<InputFooter>(parent, "InputFooter");
            footer.FooterElementPrefab = element.gameObject;
            footer.FooterElementParent = Rect(footer.transform, "Elements");
            return footer;
        }

        // The root that the user interface manager looks for once the GUI scene would be loaded: the footer, the UI camera
        // and the notification view; built before the first frame of the start, when the manager looks.
        public static Transform CreateRoot()
        {
            var root = new GameObject("GUIRoot").transform;
            // The footer is a child of the root, so it is found with the rest of the GUI.
            CreateFooter(root);
            var camera = Add<Camera>(root, "UIScreenCamera");
            // The UI camera carries both image effect components from the GUI scene.
            camera.gameObject.AddComponent<ColorCorrectionCurves>();
            camera.gameObject.AddComponent<BlurOptimized>();

            var notificationObject = new GameObject("Notification", typeof(RectTransform));
            // The object stays inactive while its fields are filled. On an inactive object,
            // AddComponent holds back Awake and OnEnable until activation.
            notificationObject.SetActive(false);
            notificationObject.transform.SetParent(root, false);
            var notification = notificationObject.AddComponent<NotificationViewModel>();
            notification.id = "Notification";
            notification.Label = Add<Text>(notification.transform, "Label");
            notification.ButtonParent = Rect(notification.transform, "Buttons");
            notification.ButtonPrefab = Prefab<Button>("NotificationButton");
            // Every notification button copy needs a Text child named "Text".
            Add<Text>(notification.ButtonPrefab.transform, "Text");
            return root;
        }

        // The controls menu with its group, mapping and keybinding widget prefabs.
        public static MappingsScreenViewModel CreateMappingsScreen(Transform root)
        {
            var keybinding = Prefab<KeybindingButtonWidget>("KeybindingButton");
            // The keybinding widget's Button sits on the widget's own object, not on a child.
            keybinding.Button = keybinding.gameObject.AddComponent<Button>();
            keybinding.Label = Add<Text>(keybinding.transform, "Label");

            var keybindingAxis = Prefab<KeybindingAxisWidget>("KeybindingAxis");
            // Each half of an axis has its own button and its own label.
            keybindingAxis.NegativeAxisButton = Add<Button>(keybindingAxis.transform, "Negative");
            keybindingAxis.NegativeAxisLabel = Add<Text>(keybindingAxis.NegativeAxisButton.transform, "Label");
            keybindingAxis.PositiveAxisButton = Add<Button>(keybindingAxis.transform, "Positive");
            keybindingAxis.PositiveAxisLabel = Add<Text>(keybindingAxis.PositiveAxisButton.transform, "Label");

            var screen = Add<MappingsScreenViewModel>(root, "Mappings");
            screen.id = "Mappings";
            screen.AbortButton = Add<Button>(screen.transform, "Abort");
            screen.DefaultsButton = Add<Button>(screen.transform, "Defaults");
            screen.MappingsGroupParent = Rect(screen.transform, "Groups");

            screen.MappingsGroupPrefab = Prefab<MappingsGroupWidget>("MappingsGroup");
            screen.MappingsGroupPrefab.TitleLabel = Add<Text>(screen.MappingsGroupPrefab.transform, "Title");
            screen.MappingsGroupPrefab.ContentParent = Rect(screen.MappingsGroupPrefab.transform, "Content");

            screen.ActionMappingPrefab = Prefab<ActionMappingWidget>("ActionMapping");
            screen.ActionMappingPrefab.ActionLabel = Add<Text>(screen.ActionMappingPrefab.transform, "Action");
            screen.ActionMappingPrefab.KeybindingButtonParent = Rect(screen.ActionMappingPrefab.transform, "Keybindings");
            screen.ActionMappingPrefab.KeybindingButtonPrefab = keybinding;

            screen.AxisMappingPrefab = Prefab<AxisMappingWidget>("AxisMapping");
            screen.AxisMappingPrefab.AxisLabel = Add<Text>(screen.AxisMappingPrefab.transform, "Axis");
            screen.AxisMappingPrefab.KeybindingAxisParent = Rect(screen.AxisMappingPrefab.transform, "Keybindings");
            screen.AxisMappingPrefab.KeybindingAxisPrefab = keybindingAxis;
            return screen;
        }

        // A left button pointer event on the button, as the event system sends it to the handlers on its object.
        public static void Pointer<T>(Button button, Action<T, PointerEventData> send) where T : IEventSystemHandler
        {
            // Execute calls `send` once for each handler of T on the button's object, each time
            // with new event data. The left button is set because Button ignores clicks from other
            // buttons.
            ExecuteEvents.Execute<T>(button.gameObject, handler => send(handler, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }));
        }

        private static T Add<T>(Transform parent, string name) where T : Component
        {
            // A null parent leaves the object at the scene root. `false` keeps the local values
            // when parenting.
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child.AddComponent<T>();
        }

        private static RectTransform Rect(Transform parent, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return (RectTransform)child.transform;
        }

        // A prefab is an asset, outside the scene: kept under an inactive object, so that only its copies run.
        private static T Prefab<T>(string name) where T : Component
        {
            // The name suffix keeps the holder apart from the component object, which has the
            // plain name.
            var asset = new GameObject(name + " (prefab)");
            asset.SetActive(false);
            return Add<T>(asset.transform, name);
        }
    }
}
