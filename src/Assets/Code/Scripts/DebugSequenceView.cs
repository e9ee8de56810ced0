/*
 * Implements the stub, spoken-text and dialog view interfaces for debugging: spoken and stub text
 * are written to the Unity console with a "[SEQ]" tag, and every other view call does nothing.
 */
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Views;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class DebugSequenceView : IStubView, ISpokenTextView, IDialogView
    {
        public void RemoveSpokenText(ISpokenTextComponent text)
        {

        }

        public void ShowOptions(IEnumerable<IDialogTopicComponent> options)
        {
        }

        public void SetDialogAlignment(DialogOptionAlignment alignment)
        {
        }

        public void SetDialogPosition(float posX, float posY)
        {
        }

        public void ShowSpokenText(ISpokenTextComponent text)
        {
            // Only the Content property is logged.
            Debug.Log("[SEQ] [TXT] " + text.Content);
        }

        public void ShowStubText(string content)
        {
            Debug.Log("[SEQ] [STUB]" + content);
        }
    }
}
