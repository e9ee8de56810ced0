/*
 * Shows what the ActionSequencePlayer is running, sequence by sequence. Each sequence lists its
 * asset id with its blocking and interruptible flags. Active actions are grouped by SyncGroup,
 * with named groups first in key order and then the ungrouped ones, followed by active triggers.
 * Pending actions are then listed the same way. A blocking sequence can be aborted with the STOP
 * button or joystick button 3, and game input keeps passing through while this mode is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.DebugView.DebugModes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Sequence.Actions;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.DebugView.DebugModes
{
	public class SequenceDebugMode : global::Assets.Code.Scripts.DebugView.AbstractDebugMode
	{
		private ActionSequencePlayer _sequencePlayer;
		/// <summary>
		/// Looks the service up lazily and caches it once it is non-null; while it is null, each
		/// access repeats the lookup.
		/// </summary>
		private ActionSequencePlayer SequencePlayer
		{
			get
			{
				return (_sequencePlayer = _sequencePlayer ?? ServiceLocator.GetService<ActionSequencePlayer>());
			}
		}

		public override string Name
		{
			get
			{
				return "Sequence";
			}
		}

		public override string Description
		{
			get
			{
				return "Infos about active running sequences\nPress (Y/TRIANGE) to stop sequence";
			}
		}

		public override int Priority
		{
			get
			{
				return 102;
			}
		}

		/// <summary>
		/// DebugView maps false to PassToNextLayer, so the game keeps receiving input while
		/// sequences are inspected.
		/// </summary>
		public override bool BlockInput
		{
			get
			{
				return false;
			}
		}

		public override void Update(bool viewEnabled)
		{
			base.Update(viewEnabled);

			// DebugView updates every mode each frame, so this shortcut works whenever the panel
			// is open, even when another mode is current.
			if (viewEnabled && SequencePlayer.IsBlocking && UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton3))
			{
				SequencePlayer.AbortSequence();
			}
		}

		public override void PrintContent()
		{
			if (SequencePlayer == null)
			{
				return;
			}

			if (SequencePlayer.IsBlocking && GUILayout.Button("STOP"))
			{
				SequencePlayer.AbortSequence();
			}

			foreach (var seq in SequencePlayer.PlayingSequences)
			{
				// Entries without a sequence are skipped.
				if (seq == null || seq.Sequence == null)
				{
					continue;
				}

				GUILayout.Label(seq.Sequence.GetAssetId() + "(b: " + seq.IsBlocking + "; i:" + seq.IsInteruptible + ")", CreateFontStyle(12, fontStyle: FontStyle.Bold, anchor: TextAnchor.MiddleLeft));

				// Actions with a SyncGroup are shown per group, ordered by group name; ungrouped
				// actions follow under "<no group>", whose header is drawn even when empty.
				foreach (var group in seq.ActiveActions.Where(a => !string.IsNullOrEmpty(a.SyncGroup)).GroupBy(a => a.SyncGroup).OrderBy(g => g.Key))
				{
					LayoutSequenceGroup(group.Key, group);
				}

				LayoutSequenceGroup("<no group>", seq.ActiveActions.Where(a => string.IsNullOrEmpty(a.SyncGroup)));

				GUILayout.Space(3f);

				foreach (var trigger in seq.ActiveTrigger)
				{
					GUILayout.Label("[T] " + trigger, CreateFontStyle(9, fontStyle: FontStyle.Italic, anchor: TextAnchor.MiddleLeft));
				}

				GUILayout.Space(8f);

				// "[P]" marks pending actions, which are laid out the same way as the active ones.
				foreach (var action in seq.PendingAction.Where(a => !string.IsNullOrEmpty(a.SyncGroup)).GroupBy(a => a.SyncGroup).OrderBy(g => g.Key))
				{
					LayoutSequenceGroup("[P] " + action.Key, action);
				}

				LayoutSequenceGroup("[P] <no group>", seq.PendingAction.Where(a => string.IsNullOrEmpty(a.SyncGroup)));
			}

			GUILayout.Space(10f);
		}

		/// <summary>
		/// Draws a yellow bold group header, then for each action its type and id and a smaller
		/// italic line from its ToString.
		/// </summary>
		private void LayoutSequenceGroup(string name, IEnumerable<SeqAction> actions)
		{
			GUILayout.Label(name, CreateFontStyle(11, fontStyle: FontStyle.Bold, color: FontColor.Yellow, anchor: TextAnchor.MiddleLeft));

			foreach (var action in actions)
			{
				GUILayout.Label(action.Type + " (" + action.Id + ")", CreateFontStyle(10, color: FontColor.Normal, anchor: TextAnchor.MiddleLeft));
				GUILayout.Label(action.ToString(), CreateFontStyle(9, fontStyle: FontStyle.Italic, anchor: TextAnchor.MiddleLeft));

				GUILayout.Space(3f);
			}

			GUILayout.Space(5f);
		}
	}
}
