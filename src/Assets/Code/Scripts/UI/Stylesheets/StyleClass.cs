/*
 * Holds one named set of typed style values inside a Stylesheet and resolves values through a
 * chain of Parent classes. Properties live in eight lists, one per value type, and
 * GetStyleProperties flattens them in a fixed order that every name lookup here searches. A class
 * built with the copy constructor starts with no properties, has Copied set and has Parent
 * pointing at its source, so lookups fall through to that source until a property of the same name
 * is added locally. Rename walks the sheet's child sheets, and GetAllStylePropertiesParentLevelDic
 * reports how many Parent steps away each effective property was found.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Scripts.UI.Stylesheets
{
    [System.Serializable]
    public class StyleClass
    {
        /// <summary>
        /// Sheet this class belongs to; Rename reads its class list and child sheets, and
        /// GetInheritChain reads its Parent.
        /// </summary>
        [SerializeField]
        public Stylesheet Sheet = null;
        /// <summary>
        /// Class this one was copied from, or null for a class made by name. Lookups and the level
        /// dictionary recurse through it, so a chain that loops back on itself would recurse
        /// without end.
        /// </summary>
        [SerializeField]
        public StyleClass Parent = null;

        /// <summary>
        /// Not saved with the serialized data; it only holds a per-instance view flag and has no
        /// effect on lookups here.
        /// </summary>
        [System.NonSerialized]
        public bool IsFoldoutInView = true;

        /// <summary>
        /// One list per value type. Every method here that adds, removes or searches touches all
        /// eight lists, and subclasses fill them directly in their constructors.
        /// </summary>
        [SerializeField]
        protected List<IntStyleProperty> IntProperties = new List<IntStyleProperty>();
        [SerializeField]
        protected List<ColorStyleProperty> ColorProperties = new List<ColorStyleProperty>();
        [SerializeField]
        protected List<StringStyleProperty> StringProperties = new List<StringStyleProperty>();
        [SerializeField]
        protected List<RectStyleProperty> RectProperties = new List<RectStyleProperty>();
        [SerializeField]
        protected List<BoolStyleProperty> BoolProperties = new List<BoolStyleProperty>();
        [SerializeField]
        protected List<FloatStyleProperty> FloatProperties = new List<FloatStyleProperty>();
        [SerializeField]
        protected List<ObjectStyleProperty> ObjectProperties = new List<ObjectStyleProperty>();
        [SerializeField]
        protected List<Vector2StyleProperty> Vector2Properties = new List<Vector2StyleProperty>();
        /// <summary>
        /// True only when built by the copy constructor; GetInheritChain uses it to decide whether
        /// to follow Parent.
        /// </summary>
        [SerializeField]
        public bool Copied = false;

        [SerializeField]
        public string Name;

        /// <summary>
        /// Makes a class with no Parent and no properties; subclasses add their defaults after this
        /// base constructor has run.
        /// </summary>
        public StyleClass(string name, Stylesheet sheet)
        {
            this.Sheet = sheet;
            this.Copied = false;
            this.Name = name;
        }

        /// <summary>
        /// Copies only the name: the property lists stay empty, so every value is read through
        /// Parent until it is overridden locally.
        /// </summary>
        public StyleClass(StyleClass copy, Stylesheet sheet)
        {
            this.Sheet = sheet;
            this.Parent = copy;
            this.Copied = true;
            this.Name = copy.Name;
        }

        /// <summary>
        /// Builds a new list on each call in the order Int, Color, String, Rect, Bool, Float,
        /// Object, Vector2. When two properties share a name, name lookups return the one earlier
        /// in this order. Changing the returned list does not change the class.
        /// </summary>
        public List<StyleProperty> GetStyleProperties()
        {
            List<StyleProperty> allProperties = new List<StyleProperty>();
            allProperties.AddRange(IntProperties.Cast<StyleProperty>());
            allProperties.AddRange(ColorProperties.Cast<StyleProperty>());
            allProperties.AddRange(StringProperties.Cast<StyleProperty>());
            allProperties.AddRange(RectProperties.Cast<StyleProperty>());
            allProperties.AddRange(BoolProperties.Cast<StyleProperty>());
            allProperties.AddRange(FloatProperties.Cast<StyleProperty>());
            allProperties.AddRange(ObjectProperties.Cast<StyleProperty>());
            allProperties.AddRange(Vector2Properties.Cast<StyleProperty>());
            return allProperties;
        }

        /// <summary>
        /// Fails if any class in the same sheet already has the new name, this class included, so
        /// renaming to the current name throws.
        /// </summary>
        public void Rename(string name)
        {
            var c = this.Sheet.GetClasses().Select<StyleClass, string>(x => x.Name);
            if (c.Contains(name))
            {
                throw new System.Exception("Stylesheet " + Sheet.name + " contains already a class with the name \"" + name + "\". Rename failed!");
            }
            // Each child sheet is asked for its class under the old name, so this.Name must still
            // hold the old value here. The child call then checks and renames in its own sheet and
            // its children in turn. If a child throws, sheets already visited keep the new name
            // while this class keeps the old one.
            foreach(Stylesheet child in this.Sheet.GetChildren())
            {
                
                child.GetClass(this.Name).Rename(name);
            }
            this.Name = name;
        }

        /// <summary>
        /// Empties only this class's lists. Parent is untouched, so every lookup afterwards
        /// resolves entirely through it.
        /// </summary>
        public void ClearProperties()
        {
            this.IntProperties.Clear();
            this.ColorProperties.Clear();
            this.StringProperties.Clear();
            this.RectProperties.Clear();
            this.BoolProperties.Clear();
            this.FloatProperties.Clear();
            this.ObjectProperties.Clear();
            this.Vector2Properties.Clear();
        }

        /// <summary>
        /// Returns an empty string for a class not made by copying; each copy step appends a dot
        /// and the name of its sheet's Parent. Example: a copy of an uncopied class, whose sheet's
        /// Parent is named A, gives ".A"; a copy of that copy, whose sheet's Parent is named B,
        /// gives ".A.B".
        /// </summary>
        public string GetInheritChain()
        {
            string fullChainToParent = string.Empty;
            if (this.Copied)
            {
                fullChainToParent += this.Parent.GetInheritChain() + "." + this.Sheet.Parent.name;
            }
            return fullChainToParent;
        }

        /// <summary>
        /// Entry point: starts at level 0 with no dictionary yet.
        /// </summary>
        public Dictionary<StyleProperty, int> GetAllStylePropertiesParentLevelDic()
        {
            return this.GetAllStylePropertiesParentLevelDic(null, 0);
        }

        /// <summary>
        /// Level 0 adds this class's own properties keyed by reference, logging and skipping nulls.
        /// Each Parent step then adds only the properties whose name is not yet a key, tagged with
        /// its depth. Example: own FontSize; parent FontSize and Font; grandparent LineSpacing. The
        /// result is FontSize→0, Font→1 and LineSpacing→2.
        /// </summary>
        private Dictionary<StyleProperty, int> GetAllStylePropertiesParentLevelDic(Dictionary<StyleProperty, int> propsParentDic, int level)
        {
            if (propsParentDic == null)
            {
                propsParentDic = new Dictionary<StyleProperty, int>();
                if (this.GetStyleProperties() == null)
                {
                    Debug.LogError("Styleproperites are null: "+this.Name);
                }
                else
                {
                    foreach (var stylePr in this.GetStyleProperties())
                    {
                        if (stylePr == null)
                        {
                            Debug.LogError("A property in styleproperties is null");
                        }
                        else if (!propsParentDic.ContainsKey(stylePr))
                        {
                            propsParentDic.Add(stylePr, 0);
                        }
                    }
                }
                
            }
            else
            {                
                // Nearer names win: a parent property is left out when any key already carries its
                // name.
                foreach (var stylePr in this.GetStyleProperties())
                {
                    if (!propsParentDic.Keys.Select(x => x.name).Contains(stylePr.name))
                    {
                        propsParentDic.Add(stylePr, level);
                    }
                }
            }

            // The same dictionary is passed down so all levels fill one result; the depth grows by
            // one per step.
            if(this.Parent != null)
            {
                this.Parent.GetAllStylePropertiesParentLevelDic(propsParentDic, level + 1);
            }

            return propsParentDic;
        }


        /// <summary>
        /// Creates an empty property of the requested type with its constructor defaults, adds it
        /// to the matching list and then names it. No check is made for an existing name. An
        /// unknown type logs a message and returns null without adding anything.
        /// </summary>
        public StyleProperty AddProperty(string propName, StylePropertyType type)
        {
            StyleProperty newProperty = null;
            switch (type)
            {
                case StylePropertyType.Bool:
                    newProperty = new BoolStyleProperty();
                    this.BoolProperties.Add(newProperty as BoolStyleProperty);
                    break;
                case StylePropertyType.Int:
                    newProperty = new IntStyleProperty();
                    this.IntProperties.Add(newProperty as IntStyleProperty);
                    break;
                case StylePropertyType.Float:
                    newProperty = new FloatStyleProperty();
                    this.FloatProperties.Add(newProperty as FloatStyleProperty);
                    break;
                case StylePropertyType.String:
                    newProperty = new StringStyleProperty();
                    this.StringProperties.Add(newProperty as StringStyleProperty);
                    break;
                case StylePropertyType.Color:
                    newProperty = new ColorStyleProperty();
                    this.ColorProperties.Add(newProperty as ColorStyleProperty);
                    break;
                case StylePropertyType.Rect:
                    newProperty = new RectStyleProperty();
                    this.RectProperties.Add(newProperty as RectStyleProperty);
                    break;
                case StylePropertyType.Object:
                    newProperty = new ObjectStyleProperty();
                    this.ObjectProperties.Add(newProperty as ObjectStyleProperty);
                    break;
                case StylePropertyType.Vector2:
                    newProperty = new Vector2StyleProperty();
                    this.Vector2Properties.Add(newProperty as Vector2StyleProperty);
                    break;
                default:
                    Debug.Log("Type of property cannot parse.");
                    return null;
            }

            newProperty.name = propName;
            return newProperty;
        }

        /// <summary>
        /// Picks the list from the PropertyType that T's constructor sets, so T must set one of the
        /// eight handled values; any other value logs a message and returns null.
        /// </summary>
        public T AddProperty<T>(string propName) where T: StyleProperty, new()
        {
            var newProperty = new T();
            newProperty.name = propName;
            switch (newProperty.PropertyType)
            {
                case StylePropertyType.Bool:

                    this.BoolProperties.Add(newProperty as BoolStyleProperty);
                    break;
                case StylePropertyType.Int:
                    this.IntProperties.Add(newProperty as IntStyleProperty);
                    break;
                case StylePropertyType.Float:
                    this.FloatProperties.Add(newProperty as FloatStyleProperty);
                    break;
                case StylePropertyType.String:
                    this.StringProperties.Add(newProperty as StringStyleProperty);
                    break;
                case StylePropertyType.Color:
                    this.ColorProperties.Add(newProperty as ColorStyleProperty);
                    break;
                case StylePropertyType.Rect:
                    this.RectProperties.Add(newProperty as RectStyleProperty);
                    break;
                case StylePropertyType.Object:
                    this.ObjectProperties.Add(newProperty as ObjectStyleProperty);
                    break;
                case StylePropertyType.Vector2:
                    this.Vector2Properties.Add(newProperty as Vector2StyleProperty);
                    break;
                default:
                    Debug.Log("Type of property cannot parse.");
                    return null;
            }
            return newProperty;
        }


        /// <summary>
        /// Adds a new property with prop's name and value, choosing the list by prop.PropertyType.
        /// Color, Vector2 and other struct values are copied. RectOffset and Object values are
        /// class instances, so the new property and prop share the same instance. A null prop
        /// throws when PropertyType is read.
        /// </summary>
        public StyleProperty CopyPropertyToClass(StyleProperty prop) 
        {
            StyleProperty newProperty = null;
            switch (prop.PropertyType)
            {
                case StylePropertyType.Bool:
                    newProperty = new BoolStyleProperty();
                    (newProperty as BoolStyleProperty).value = (prop as BoolStyleProperty).value;
                    this.BoolProperties.Add(newProperty as BoolStyleProperty);
                    break;
                case StylePropertyType.Int:
                    newProperty = new IntStyleProperty();
                    (newProperty as IntStyleProperty).value = (prop as IntStyleProperty).value;
                    this.IntProperties.Add(newProperty as IntStyleProperty);
                    break;
                case StylePropertyType.Float:
                    newProperty = new FloatStyleProperty();
                    (newProperty as FloatStyleProperty).value = (prop as FloatStyleProperty).value;
                    this.FloatProperties.Add(newProperty as FloatStyleProperty);
                    break;
                case StylePropertyType.String:
                    newProperty = new StringStyleProperty();
                    (newProperty as StringStyleProperty).value = (prop as StringStyleProperty).value;
                    this.StringProperties.Add(newProperty as StringStyleProperty);
                    break;
                case StylePropertyType.Color:
                    newProperty = new ColorStyleProperty();
                    (newProperty as ColorStyleProperty).value = (prop as ColorStyleProperty).value;
                    this.ColorProperties.Add(newProperty as ColorStyleProperty);
                    break;
                case StylePropertyType.Rect:
                    newProperty = new RectStyleProperty();
                    (newProperty as RectStyleProperty).value = (prop as RectStyleProperty).value;
                    this.RectProperties.Add(newProperty as RectStyleProperty);
                    break;
                case StylePropertyType.Object:
                    newProperty = new ObjectStyleProperty();
                    (newProperty as ObjectStyleProperty).value = (prop as ObjectStyleProperty).value;
                    this.ObjectProperties.Add(newProperty as ObjectStyleProperty);
                    break;
                case StylePropertyType.Vector2:
                    newProperty = new Vector2StyleProperty();
                    (newProperty as Vector2StyleProperty).value = (prop as Vector2StyleProperty).value;
                    this.Vector2Properties.Add(newProperty as Vector2StyleProperty);
                    break;
                default:
                    Debug.Log("Type of property cannot parse.");
                    return null;
            }
            newProperty.name = prop.name;
            return newProperty;
        }

        /// <summary>
        /// Removes every property with that name from all eight lists, so same-named properties of
        /// different types go together. Parent is untouched, so the name may still resolve through
        /// it.
        /// </summary>
        public void RemoveProperty(string propName)
        {
            this.IntProperties.RemoveAll(x => x.name == propName);
            this.ColorProperties.RemoveAll(x => x.name == propName);
            this.StringProperties.RemoveAll(x => x.name == propName);
            this.RectProperties.RemoveAll(x => x.name == propName);
            this.BoolProperties.RemoveAll(x => x.name == propName);
            this.FloatProperties.RemoveAll(x => x.name == propName);
            this.ObjectProperties.RemoveAll(x => x.name == propName);
            this.Vector2Properties.RemoveAll(x => x.name == propName);
        }

        /// <summary>
        /// Searches own properties in GetStyleProperties order, then each Parent in turn. Returns
        /// null when no class in the chain has the name.
        /// </summary>
        public StyleProperty GetPropertyIncludingParent(string propname)
        {
            var prop = GetStyleProperties().FirstOrDefault(x => x.name == propname);
            if (prop == null && this.Parent != null)
            {
                return this.Parent.GetPropertyIncludingParent(propname);
            }
            return prop;
        }

        /// <summary>
        /// The first own match by name decides the result. If that match is not a T, the result is
        /// null and Parent is not searched. The search moves to Parent only when no own property
        /// has the name.
        /// </summary>
        public T GetPropertyIncludingParent<T>(string propname) where T:StyleProperty
        {
            var prop = GetStyleProperties().FirstOrDefault(x => x.name == propname);
            if(prop is T)
            {
                return prop as T;
            }
            if (prop == null && this.Parent != null)
            {
                return this.Parent.GetPropertyIncludingParent<T>(propname);
            }
            return null;
        }
        
    }
}
