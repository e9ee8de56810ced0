/*
 * Displays subtitles as the registered ISpokenTextView, using a list of widgets that is reused
 * rather than rebuilt. ShowSpokenText places a text component on the first empty widget, or on a
 * new one, but only while the "lang_subtitles" setting is on. RemoveSpokenText clears the matching
 * widgets and deactivates the view when no widget still holds text. A GameStoppingMessage destroys
 * all widgets, and every frame the view's vertical anchored position is set to the input footer's
 * height.
 */
using System.Collections.Generic;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Views;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class SpokenTextViewModel : ViewModel, ISpokenTextView
    {
        public RectTransform SpokenTextParent;
        public SpokenTextWidget SpokenTextPrefab;
        private RectTransform _rectTransform;
        private IInputFooter _footer;
        private BoolConfigSetting _subtitleSettings;
        public List<SpokenTextWidget> SpokenTexts = new List<SpokenTextWidget>();

        /// <summary>
        /// The footer service is looked up once, on first use.
        /// </summary>
        private IInputFooter Footer
        {
            get
            {
                if (_footer == null)
                {
                    _footer = ServiceLocator.GetService<IInputFooter>();
                }
                return _footer;
            }
        }

        private bool SubtitlesEnabled
        {
            get
            {
                // The setting object is fetched once by key, but its BoolValue is read on every
                // call, so a later change to the setting takes effect on the next ShowSpokenText.
                if (_subtitleSettings == null)
                {
                    IConfig config = ServiceLocator.GetService<IConfig>();
                    _subtitleSettings = config.GetSetting<BoolConfigSetting>("lang_subtitles");
                }
                return _subtitleSettings.BoolValue;
            }
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            base.Initialize(interfaceManager);
            _rectTransform = transform as RectTransform;
            ServiceLocator.Instance.RegisterInstance<ISpokenTextView>(this);
            _bus.Subscribe<GameStoppingMessage>(OnGameStopping);
        }

        private void OnGameStopping(GameStoppingMessage obj)
        {
            RemoveAllSpokenTexts();
        }

        /// <summary>
        /// Any widget that reports Empty is reused before a new one is created. A new widget is
        /// appended at the end of the list.
        /// </summary>
        private SpokenTextWidget GetOrCreateSpokenText()
        {
            for (int i = 0; i < SpokenTexts.Count; ++i)
            {
                if (SpokenTexts[i].Empty)
                    return SpokenTexts[i];
            }
            SpokenTexts.Add(CreateNewSpokenText());
            return SpokenTexts[SpokenTexts.Count - 1];
        }

        private SpokenTextWidget CreateNewSpokenText()
        {
            SpokenTextWidget spokenText = Instantiate(SpokenTextPrefab);
            spokenText.transform.SetParent(SpokenTextParent, false);
            // Each new widget is moved to the start of the parent's child order, so hierarchy
            // order runs opposite to list order.
            spokenText.transform.SetAsFirstSibling();
            return spokenText;
        }

        private void RemoveAllSpokenTexts()
        {
            // The loop runs backwards so that RemoveAt does not shift widgets that have not been
            // visited yet.
            for (int i = SpokenTexts.Count - 1; i >= 0; --i)
            {
                SpokenTextWidget widget = SpokenTexts[i];
                SpokenTexts.RemoveAt(i);
                Destroy(widget.gameObject);
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Every widget that holds the text is cleared, but only a widget at the end of the list is
        /// destroyed. Others stay as empty widgets for GetOrCreateSpokenText to reuse. For example,
        /// with [A holding x, B holding y], removing y destroys B, and A still holds x, so the view
        /// stays active.
        /// </summary>
        public void RemoveSpokenText(ISpokenTextComponent text)
        {
            bool showSpokenTexts = false;
            for (int i = SpokenTexts.Count - 1; i >= 0; --i)
            {
                if (SpokenTexts[i].SpokenText == text)
                {
                    SpokenTexts[i].SpokenText = null;
                    if (i == SpokenTexts.Count - 1)
                    {
                        SpokenTextWidget widget = SpokenTexts[i];
                        SpokenTexts.RemoveAt(i);
                        Destroy(widget.gameObject);
                    }
                }
                else
                {
                    if (SpokenTexts[i].SpokenText != null)
                        showSpokenTexts = true;
                }
            }
            // Deactivates the view only when no widget still holds text after the scan.
            if (!showSpokenTexts)
                gameObject.SetActive(false);
        }

        public void ShowSpokenText(ISpokenTextComponent text)
        {
            // The stat is set before the subtitle check, so it is recorded even when subtitles are
            // off.
            ServiceLocator.GetService<IPlatformManager>().Statistics.SetStat("DialogueHeard", 1);

            if (!SubtitlesEnabled)
                return;

            SpokenTextWidget spokenText = GetOrCreateSpokenText();
            spokenText.SpokenText = text;
            gameObject.SetActive(true);
        }

        private void Update()
        {
            if (_rectTransform == null)
                return;
            Vector2 pos = _rectTransform.anchoredPosition;
            // Keeps the subtitles just above the input footer by tracking its height every frame.
            pos.y = Footer.Height;
            _rectTransform.anchoredPosition = pos;
        }
    }
}
