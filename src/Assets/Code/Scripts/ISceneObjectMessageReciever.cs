/*
 * Takes string messages for a scene object and lists its available events.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface ISceneObjectMessageReciever
    {
        IEnumerable<string> AvailableEvents { get; }

        void SendSceneObjectMessage(string msg);
    }
}
