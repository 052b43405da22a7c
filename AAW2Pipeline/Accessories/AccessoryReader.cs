/*
 * Turns content data into a read-only list of accessory attachment descriptions. AccessoriesReader
 * reads a count and then that many fixed-layout records, builds an AttachmentDescription from
 * each, and wraps the list in AccessoriesReadOnlyCollection, which adds lookup by ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace AAW2Pipeline.Accessories
{
    // ReadOnlyCollection class.
    public class AccessoriesReadOnlyCollection : ReadOnlyCollection<AttachmentDescription>
    {
        public AccessoriesReadOnlyCollection(IList<AttachmentDescription> list) : base(list) { }

        /// <summary>
        /// Scans in list order and returns the first entry whose ID equals id, or null when none
        /// matches, so a duplicate ID hides later entries.
        /// </summary>
        public AttachmentDescription? this[string id]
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

    public struct AttachmentDescription
    {
        public Type AccessoryObjectType { get; set; }
        public int Index { get; set; }
        public string DisplayName { get; set; }
        public string ID { get; set; }
        public string ModelPath { get; set; }

        public AttachmentDescription(string objectType, int index, string displayName, string id, string modelPath)
            : this()
        {
            // If the stored type name does not resolve, it is retried with "AAW2," replaced by
            // "AAW2 Customizer,"; if both fail the property is null.
            AccessoryObjectType = Type.GetType(objectType) ?? Type.GetType(objectType.Replace("AAW2,", "AAW2 Customizer,"));
            Index = index;
            DisplayName = displayName;
            ID = id;
            ModelPath = modelPath;
        }
    }

    // Content reader that reads the attachment descriptions
    public class AccessoriesReader : ContentTypeReader<AccessoriesReadOnlyCollection>
    {
        protected override AccessoriesReadOnlyCollection Read(ContentReader input, AccessoriesReadOnlyCollection existingInstance)
        {
            // A reused instance is handed back unchanged without reading any records.
            if (existingInstance != null)
                return existingInstance;

            int count = input.ReadInt32();
            List<AttachmentDescription> newList = new List<AttachmentDescription>(count);

            // Arguments are evaluated left to right, so each record is read as type name, index,
            // display name, ID, model path.
            for (int i = 0; i < count; i++)
                newList.Add(new AttachmentDescription(input.ReadString(),
                                                        input.ReadInt32(),
                                                        input.ReadString(),
                                                        input.ReadString(),
                                                        input.ReadString()));
            return new AccessoriesReadOnlyCollection(newList);
        }
    }
}
