/*
 * Declares lookups of an entity by id, of a name by int or string id, and of typed child entities.
 */
using System.Collections.Generic;

namespace GalsaNia.Animations.Entities
{
    public interface IEntityDatabase
    {
        Entity GetEntityById(int id);

        string GetNameById(int id);

        string GetNameById(string id);

        IEnumerable<Entity> GetChildEntitiesOfType(int id, string type);
    }
}
