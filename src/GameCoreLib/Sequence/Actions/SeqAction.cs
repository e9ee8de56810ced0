using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // One action of a sequence. The player prepares it, starts it once it may, updates it every frame until it is
    // Done, and skips or aborts it on request. An action that does nothing by itself is done when started.
    public abstract class SeqAction
    {
        protected SequencePlayback currentPlayback;

        protected SeqAction()
        {
            // the type is the framework class's name less "Action" (UnityPlaceAction: Place)
            var type = GetType();
            while (type.Namespace != typeof(SeqAction).Namespace && type.BaseType != typeof(SeqAction))
            {
                type = type.BaseType;
            }
            Type = type.Name.EndsWith("Action") ? type.Name.Substring(0, type.Name.Length - "Action".Length) : type.Name;
        }

        public string Id { get; set; }

        public string Type { get; private set; }

        public string SyncGroup { get; set; }

        public bool Done { get; protected set; }

        public virtual void PrepareActivation()
        {
        }

        public virtual bool MayActivate()
        {
            return true;
        }

        public virtual void Update(float dt)
        {
        }

        public virtual void Skip()
        {
        }

        public virtual void Abort()
        {
            Done = true;
        }

        internal void Begin(SequencePlayback playback)
        {
            currentPlayback = playback;
            Start();
        }

        protected virtual void Start()
        {
            Done = true;
        }

        // The action's data: its public fields and properties declared by the framework's action classes.
        public override string ToString()
        {
            var members = GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.DeclaringType != typeof(SeqAction) && m.DeclaringType.Namespace == typeof(SeqAction).Namespace)
                .Where(m => m is FieldInfo || (m is PropertyInfo && ((PropertyInfo)m).GetGetMethod() != null && ((PropertyInfo)m).GetIndexParameters().Length == 0))
                .Select(m => m.Name + "=" + Format(m is FieldInfo ? ((FieldInfo)m).GetValue(this) : ((PropertyInfo)m).GetValue(this, null)));
            return Type + ": " + string.Join(", ", members.ToArray());
        }

        private static string Format(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
