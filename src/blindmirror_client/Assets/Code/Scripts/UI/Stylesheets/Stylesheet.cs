/*
 * Stylesheets are assets that hold named style classes and form a parent/child tree of sheets. A
 * child sheet holds its own classes plus entries flagged Copied that mirror classes its ancestors
 * provide, and each Copied entry is linked to the ancestor's class through its Parent. Adding a
 * class pushes copies down the tree. Changing Parent or removing a class re-syncs those copies
 * through ApplyClassesByParents, and OnEnable relinks them after the asset loads. Static helpers
 * load sheets from the Resources path "UI/Stylesheets/" and can apply one to every active Style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Scripts.UI.Stylesheets
{
    [Serializable]
    public class Stylesheet : ScriptableObject
    {
        /// <summary>
        /// Serialized so the tree survives asset reloads; assign it through the Parent property so
        /// the old and new parents' _childs lists stay in step.
        /// </summary>
        [SerializeField]
        private Stylesheet _parent;
        /// <summary>
        /// Holds both classes defined here and Copied entries inherited from ancestors; names are
        /// expected to be unique within one sheet, since lookups and sync compare by name.
        /// </summary>
        [SerializeField]
        private List<StyleClass> Classes = new List<StyleClass>();
        /// <summary>
        /// Back-references kept by the Parent setter; it can hold null entries, which
        /// GetAllChildNames prunes.
        /// </summary>
        [SerializeField]
        private List<Stylesheet> _childs = new List<Stylesheet>();

        /// <summary>
        /// Loads every Stylesheet asset under the prefix folder of any Resources directory and
        /// wraps the returned array in a new list.
        /// </summary>
        public static List<Stylesheet> ReadAllSheets()
        {
            const string prefix = "UI/Stylesheets/";

            var sheets = new List<Stylesheet>(Resources.LoadAll<Stylesheet>(prefix));

            return sheets;
        }

        /// <summary>
        /// Throws if no sheet with that name exists under the prefix. Otherwise it calls ApplySheet
        /// on every Style that FindObjectsOfType returns, which leaves out inactive objects.
        /// </summary>
        public static void ApplyStyleSheet(string stylesheetname)
        {
            const string prefix = "UI/Stylesheets/";
            var sheet = Resources.Load<Stylesheet>(prefix + stylesheetname);

            if (sheet == null)
                throw new Exception("Stylesheet " + stylesheetname + " not found");

            var foundStyles = FindObjectsOfType<Style>();

            foreach (var style in foundStyles)
            {
                style.ApplySheet(sheet);
            }
        }

        /// <summary>
        /// Same lookup and exception as ApplyStyleSheet, but it returns the sheet without applying
        /// it.
        /// </summary>
        public static Stylesheet GetStyleSheet(string stylesheetname)
        {
            const string prefix = "UI/Stylesheets/";
            var sheet = Resources.Load<Stylesheet>(prefix + stylesheetname);

            if (sheet == null)
                throw new Exception("Stylesheet " + stylesheetname + " not found");

            return sheet;
        }

        /// <summary>
        /// Runs when the asset is loaded or enabled and relinks each Copied class to the ancestor
        /// class it mirrors.
        /// </summary>
        void OnEnable()
        {
            foreach (var styleClass in Classes)
            {
                CheckParentClassReference(styleClass);
            }
        }

        /// <summary>
        /// For a Copied class, looks up the same name from the class's sheet's parent. GetClass
        /// searches own classes first, then further up. Example with chain A→B→C where A defines
        /// "Title": C's copy finds B's copy first; if that copy is still unlinked, it is linked to
        /// A's class before C's copy points at it. If no ancestor has the name any more, the class
        /// stops being a copy and keeps its values as its own.
        /// </summary>
        void CheckParentClassReference(StyleClass style)
        {
            if (style.Copied)
            {
                var referencedClass = style.Sheet.Parent.GetClass(style.Name);
                if (referencedClass != null && referencedClass.Copied && referencedClass.Parent == null)
                {
                    CheckParentClassReference(referencedClass);
                }
                if (referencedClass != null)
                {
                    style.Parent = referencedClass;
                }
                else
                {
                    //Reset if referenced class is removed
                    style.Copied = false;
                }
            }
        }

        /// <summary>
        /// The setter detaches this sheet from the old parent's _childs and attaches it to the new
        /// one without duplicates. It then re-syncs inherited copies, so assigning null drops every
        /// Copied class.
        /// </summary>
        public Stylesheet Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                if (_parent != null)
                {
                    _parent._childs.Remove(this);
                }

                _parent = value;

                if (_parent != null && !_parent._childs.Contains(this))
                    _parent._childs.Add(this);

                ApplyClassesByParents();
            }
        }

        /// <summary>
        /// Direct children only; this returns the internal list itself, so callers that change it
        /// change the tree.
        /// </summary>
        public List<Stylesheet> GetChildren()
        {
            return _childs;
        }

        /// <summary>
        /// Depth-first pre-order: a root with children B (child D) and C yields [B, D, C].
        /// </summary>
        public List<Stylesheet> GetAllChildren()
        {
            var temp = new List<Stylesheet>();
            foreach (var child in _childs)
            {
                temp.Add(child);
                temp.AddRange(child.GetAllChildren());
            }
            return temp;
        }

        /// <summary>
        /// Same order as GetAllChildren, but it removes null entries from _childs in place; the i--
        /// keeps the loop on the element that shifted into the removed slot.
        /// </summary>
        public List<string> GetAllChildNames()
        {
            var names = new List<string>();
            for(int i = 0; i < _childs.Count; i++)
            {
                if(_childs[i] == null)
                {
                    _childs.RemoveAt(i);
                    i--;
                    continue;
                }

                names.Add(_childs[i].name);
                names.AddRange(_childs[i].GetAllChildNames());
            }
            return names;
        }

        /// <summary>
        /// Nearest ancestor first, up to the root.
        /// </summary>
        public List<string> GetAllParentNames()
        {
            var names = new List<string>();
            if (_parent != null)
            {
                names.Add(_parent.name);
                names.AddRange(_parent.GetAllParentNames());
            }
            return names;
        }

        /// <summary>
        /// The first match wins, so a class defined on this sheet shadows a same-named one further
        /// up; it returns null when no sheet in the chain has the name.
        /// </summary>
        public StyleClass GetClass(string className)
        {
            return GetAllClasses().FirstOrDefault(c => c.Name == className);
        }

        public IEnumerable<StyleClass> GetClasses()
        {
            return Classes;
        }

        /// <summary>
        /// Lazy iterator over this sheet's classes followed by each ancestor's in turn; the same
        /// name can appear once per level.
        /// </summary>
        public IEnumerable<StyleClass> GetAllClasses()
        {
            foreach (var item in Classes)
            {
                yield return item;
            }
            if (Parent != null)
            {
                foreach (var item in Parent.GetAllClasses())
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Creates a class owned by this sheet and fills in the property set for its type; All adds
        /// all nine sets, and any other type gets none. It then hands copies to each direct child,
        /// and these recurse further down.
        /// </summary>
        public void AddClass(string name, StyleClassType type)
        {
            var styleClass = new StyleClass(name, this);

            switch (type)
            {
                case StyleClassType.Text:
                    StyleClassUtil.AddTextProperties(styleClass);
                    break;
                case StyleClassType.Outline:
                    StyleClassUtil.AddOutlineProperties(styleClass);
                    break;
                case StyleClassType.Shadow:
                    StyleClassUtil.AddShadowProperties(styleClass);
                    break;
                case StyleClassType.Sound:
                    StyleClassUtil.AddSoundProperties(styleClass);
                    break;
                case StyleClassType.LayoutElement:
                    StyleClassUtil.AddLayoutElemPropProperties(styleClass);
                    break;
                case StyleClassType.LayoutGroup:
                    StyleClassUtil.AddLayoutGroupProperties(styleClass);
                    break;
                case StyleClassType.Selectable:
                    StyleClassUtil.AddSelectableProperties(styleClass);
                    break;
                case StyleClassType.RectTransform:
                    StyleClassUtil.AddRectTransform(styleClass);
                    break;
                case StyleClassType.GridLayoutGroup:
                    StyleClassUtil.AddGridLayoutGroupProperties(styleClass);
                    break;
                case StyleClassType.All:
                    StyleClassUtil.AddTextProperties(styleClass);
                    StyleClassUtil.AddOutlineProperties(styleClass);
                    StyleClassUtil.AddShadowProperties(styleClass);
                    StyleClassUtil.AddLayoutElemPropProperties(styleClass);
                    StyleClassUtil.AddLayoutGroupProperties(styleClass);
                    StyleClassUtil.AddSelectableProperties(styleClass);
                    StyleClassUtil.AddSoundProperties(styleClass);
                    StyleClassUtil.AddRectTransform(styleClass);
                    StyleClassUtil.AddGridLayoutGroupProperties(styleClass);
                    break;
            }

            Classes.Add(styleClass);

            foreach (var child in GetChildren())
            {
                child.AddClassCopy(styleClass, child);
            }
        }

        /// <summary>
        /// Adds a copy bound to the target sheet, then recurses into this sheet's children. Last,
        /// it links the copy to the matching ancestor class.
        /// </summary>
        void AddClassCopy(StyleClass styleClass, Stylesheet sheet)
        {
            var copy = new StyleClass(styleClass, sheet);
            Classes.Add(copy);
            
            foreach (var child in GetChildren())
            {
                child.AddClassCopy(styleClass, child);
            }

            CheckParentClassReference(copy);
        }

        /// <summary>
        /// Acts only if this sheet itself holds the name: it removes the first match here and the
        /// name from every descendant. The closing re-sync then re-adds a copy if an ancestor still
        /// provides that name.
        /// </summary>
        public void RemoveClass(string name)
        {
            if (Classes.Select(x => x.Name).Contains(name))
            {
                var styleClass = Classes.Where(x => x.Name == name).First();
                Classes.Remove(styleClass);

                foreach (var child in GetAllChildren())
                {
                    child.RemoveClass(name);
                }
            }
            ApplyClassesByParents();
        }

        /// <summary>
        /// Iterates over a snapshot, because each Parent = null removes the child from _childs.
        /// Each child becomes a root and loses its Copied classes.
        /// </summary>
        public void OnDestroy()
        {
            foreach(var child in new List<Stylesheet>(_childs))
            {
                child.Parent = null;
            }
        }

        /// <summary>
        /// With a parent, this first drops Copied classes whose name no ancestor provides any more.
        /// It then copies in every ancestor class whose name is missing here. Because GetAllClasses
        /// lists nearer sheets first, the nearest definition is copied, and deeper ones with the
        /// same name are skipped. Without a parent, every Copied class is removed.
        /// </summary>
        void ApplyClassesByParents()
        {
            if (Parent != null)
            {
                for (int i = 0; i < Classes.Count; i++)
                {
                    if (Classes[i].Copied)
                    {
                        //If Class is marked as copy and its not found in the parent remove it
                        if (!Parent.GetAllClasses().Select(x => x.Name).Contains(Classes[i].Name))
                        {
                            Classes.RemoveAt(i);
                            i--;
                        }
                    }
                }

                foreach (var parentClass in Parent.GetAllClasses())
                {
                    if (!Classes.Select(x => x.Name).Contains(parentClass.Name))
                    {
                        //Add copy from parent to child
                        AddClassCopy(parentClass, this);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Classes.Count; i++)
                {
                    if (Classes[i].Copied)
                    {
                        Classes.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }
}
