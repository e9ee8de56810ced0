/*
 * Pairs a raw value with a continuous value derived from it, and both are set at construction.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Continuous
{
    public abstract class Continuous<T>
    {
        public T RawData
        {
            get; protected set;
        }

        public T ContinuousData
        {
            get; protected set;
        }

        public Continuous( T raw, T continuous )
        {
            RawData = raw;
            ContinuousData = continuous;
        }

        /// <summary>
        /// Subclasses recompute ContinuousData from RawData here, given the elapsed time.
        /// </summary>
        public abstract void Update( float deltaTime );
    }
}
