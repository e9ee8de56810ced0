/*
 * Abstract base for one raw input: subclasses supply its name, state readings and sprite, while
 * the base stores the provider and type given at construction.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public abstract class AbstractInput
    {
        #region Constructor
        public AbstractInput(AbstractInputProvider provider, AbstractInputType type = AbstractInputType.Unknown)
        {
            Type = type;
            Provider = provider;
            // Every new input starts out assignable by the user; subclasses may override the
            // property or set it to false afterwards.
            AssignableByUser = true;
        }
        #endregion

        #region Variant support
        /// <summary>
        /// Ignores variantName and returns the default Sprite unless a subclass overrides this
        /// method.
        /// </summary>
        public virtual Sprite GetSpriteVariant(string variantName)
        {
            return Sprite;
        }  
        #endregion

        #region Properties
        public AbstractInputType Type { get; protected set; }
        public AbstractInputProvider Provider { get; protected set; }
        public virtual bool AssignableByUser { get; set; }
        public abstract string ShortName { get; }
        public abstract bool Activated { get; }
        public abstract bool Active { get; }
        public abstract float Value { get; }
        public abstract bool Deactivated { get; }
        public abstract Sprite Sprite { get; }
        #endregion
    }
}
