/*
 * Read-only list of moves with an indexer that finds a move by its ID.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AAW2Pipeline.Moves
{
    // ReadOnlyCollection class.
    public class MovesReadOnlyCollection : ReadOnlyCollection<Move>
    {
        public MovesReadOnlyCollection(IList<Move> list) : base(list) { }

        /// <summary>
        /// Returns the first match in list order, or null.
        /// </summary>
        public Move this[string id]
        {
            get
            {
                for (int i = 0; i < Count; i++)
                    if (this[i].ID == id)
                        return this[i];

                return null;
	        }
        }
    }
}
