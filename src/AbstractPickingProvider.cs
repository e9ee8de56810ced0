/*
 * Each Update call rebuilds Candidates from the interactable objects that pass the subclass's
 * sight test. It then sets Focus to the candidate in interaction range with the lowest picking
 * error, and redraws debug gizmos for the candidates. Subclasses supply the origin transform, both
 * range tests and the error metric. Candidates and Focus are public so a view can read them after
 * Update. When the origin is null, Update only clears the gizmos and leaves Candidates and Focus
 * as the previous call left them.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.Assertions;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public abstract class AbstractPickingProvider
    {
        public SceneObjectIdentifier Focus;
        public GizmoUtil GizmoUtil;
        protected ISceneObjectMap _sceneObjectMap;
        public HashSet<SceneObjectIdentifier> Candidates = new HashSet<SceneObjectIdentifier>();

        public AbstractPickingProvider(IGameControl gameControl,  ISceneObjectMap sceneObjectMap)
        {
            _sceneObjectMap = sceneObjectMap;
            GizmoUtil = new GizmoUtil("PickingProvider");
        }

        // getter for current transform where raycast or distance checks are performed (e.g. camera or playerrepresentation)
        protected abstract Transform PickingOrigin { get; }

        protected abstract bool IsItemInSightRange(SceneObjectIdentifier sceneObject);
        public abstract bool IsItemInInteractionRange(SceneObjectIdentifier sceneObject);

        protected abstract float GetPickingError(SceneObjectIdentifier sceneObject);

        /// <summary>
        /// Reused scratch list that the scene object map fills on each GetCandidates call; it is
        /// returned directly, so its contents are only valid until the next call.
        /// </summary>
        private List<SceneObjectIdentifier> _tmpList = new List<SceneObjectIdentifier>();

        public void Update()
        {
            GizmoUtil.Clear();
            // Returning here skips both refresh steps, so a missing origin freezes the last
            // Candidates and Focus rather than emptying them.
            if (PickingOrigin == null)
                return;
            UpdateCandidates();
            UpdateFocusItem();

            foreach (var candidate in Candidates)
            {
                // The focused candidate is drawn yellow and every other candidate blue.
                var color = candidate == Focus? Color.yellow : Color.blue;
                if (candidate != null && IsItemInSightRange(candidate))
                {
                    GizmoUtil.AddGizmo(new PointGizmo(candidate.InteractionPoint, color, "sceneObject"));
                }
            }
        }

        protected virtual IEnumerable<SceneObjectIdentifier> GetCandidates()
        {
            // The same list instance is handed out every frame, which avoids allocating a new list
            // per Update.
            _sceneObjectMap.GetInteractableRepresentations(_tmpList);
            return _tmpList;
        }

        private void UpdateCandidates()
        {
            // Candidates is rebuilt from scratch each frame, so an object that leaves sight range
            // drops out at once.
            Candidates.Clear();
            foreach (var item in GetCandidates())
            {
                var isCandidate = false;
                if (IsItemInSightRange(item))
                {
                    isCandidate = true;
                }
                
                if (isCandidate)
                    Candidates.Add(item);
            }
        }

        /// <summary>
        /// Linear scan that keeps the lowest error seen so far; it returns null when no item is in
        /// interaction range. The comparison is strict, so on a tie the item enumerated first wins,
        /// and HashSet enumeration order is not specified.
        /// </summary>
        protected virtual SceneObjectIdentifier GetBestFocusItem(IEnumerable<SceneObjectIdentifier> sceneObjects)
        {
            var bestItem = (SceneObjectIdentifier) null;
            var bestItemError = float.PositiveInfinity;

            foreach (var item in sceneObjects)
            {
                if (!IsItemInInteractionRange(item))
                    continue;

                var error = GetPickingError(item);
                if (error < bestItemError)
                {
                    bestItem = item;
                    bestItemError = error;
                }
            }

            return bestItem;
        }

        private void UpdateFocusItem()
        {
            // Only candidates are searched, so a focus item must pass both the sight test and the
            // interaction test.
            var bestItem = GetBestFocusItem(Candidates);
           FocusItem(bestItem);
        }

        public void FocusItem(SceneObjectIdentifier item)
        {
            Focus = item;
        }
    }
}
