/*
 * Keeps the currently chosen Stylesheet and pushes it to Style components whenever a non-null
 * sheet is selected. Start registers the static Instance and selects initialSheet, and LoadSheet
 * can pick a sheet by name later. Applying visits Style components in two passes: one over the
 * scene and one over this object's own children.
 */
using System;
using UnityEngine;

namespace Assets.Code.Scripts.UI.Stylesheets
{
    public class StyleSheetSelection : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so code that reads it before this object's Start has run sees null.
        /// </summary>
        public static StyleSheetSelection Instance = null;
        private Stylesheet _curSelectedSheet;

        public StyleSheetSelection()
        {

        }

        public Stylesheet initialSheet;

        public Stylesheet SelectedSheet
        {
            get { return _curSelectedSheet; }
            set
            {
                
                _curSelectedSheet = value;
                // Assigning null clears the selection without touching any Style.
                if (_curSelectedSheet != null)
                {
                    this.ApplyStyleSheet();
                }
            }
        }

        public void LoadSheet(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {               
                var sheet = Stylesheet.GetStyleSheet(name);                      
                this.SelectedSheet = sheet;               
            }
        }
       
        public void Start()
        {
            Instance = this;
            this.SelectedSheet = this.initialSheet;
        }

        private void ApplyStyleSheet()
        {
            if (this.SelectedSheet == null)
            {
                throw new Exception("No stylesheet was selected");
            }
            else
            {
                // FindObjectsOfType returns only active objects. The second pass adds inactive
                // Styles under this object, and a Style found by both passes gets ApplySheet
                // twice.
                var allStyles = GameObject.FindObjectsOfType<Style>();
                foreach (var style in allStyles)
                {
                    style.ApplySheet(this.SelectedSheet);
                }
                var allStylesIncludedInChildren = base.GetComponentsInChildren<Style>(true);
                foreach (var style in allStylesIncludedInChildren)
                {
                    style.ApplySheet(this.SelectedSheet);
                }
            }           
        }

        private void Update()
        {
        }
    }
}
