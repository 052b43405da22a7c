/*
 * Builds the move list from content data: a count, then one fixed-layout record per move passed
 * straight into the Move constructor, with the results wrapped in MovesReadOnlyCollection.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace AAW2Pipeline.Moves
{
    public class MovesReader : ContentTypeReader<MovesReadOnlyCollection>
    {
        protected override MovesReadOnlyCollection Read(ContentReader input, MovesReadOnlyCollection existingInstance)
        {
            // A reused instance is returned as is, without reading the stream.
            if (existingInstance != null)
                return existingInstance;

            int count = input.ReadInt32();
            List<Move> newList = new List<Move>(count);

            for (int i = 0; i < count; i++)
            {
                // Arguments are read left to right to match the constructor order: five strings, a
                // 64-bit category, a 32-bit body part, ten frame numbers, two booleans and the
                // sponsor string.
                newList.Add(new Move(
                    input.ReadString(),
                    input.ReadString(),
                    input.ReadString(),
                    input.ReadString(),
                    input.ReadString(),
                    (MoveCategory)input.ReadInt64(),
                    (MoveBodyPart)input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadInt32(),
                    input.ReadBoolean(),
                    input.ReadBoolean(),
                    input.ReadString()));
            }

            return new MovesReadOnlyCollection(newList);
        }
    }
}
