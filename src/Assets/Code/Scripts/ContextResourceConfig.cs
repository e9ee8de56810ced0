/*
 * Maps sets of context ids to resource package names, stored as an asset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
	public class ContextResourceConfig : ScriptableObject
    {
        [System.Serializable]
        public class ContextMapping
        {
            public string[] ContextIds;
            public string PackageName;
        }

        public List<ContextMapping> Mappings = new List<ContextMapping>();

        /// <summary>
        /// A mapping matches when every one of its ids appears in contextIds; a mapping with no ids
        /// always matches. Ids {a,b} match input {a,b,c} but not {a}.
        /// </summary>
        public IEnumerable<string> GetRequiredPackagesByContextIds(params string[] contextIds)
        {
            // yield all unambigous mappings

            foreach (var mapping in Mappings)
            {
                if (mapping.ContextIds.All(id => contextIds.Contains(id)))
                    yield return mapping.PackageName;
            }
        }
	}
}
