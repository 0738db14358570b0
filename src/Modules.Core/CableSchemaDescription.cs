using System;
using System.IO;

namespace Modules.Core
{
    /// <summary>
    /// A cable that joins a register to another device, with its picture.
    /// </summary>
    public class CableSchemaDescription
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public byte[] Picture { get; set; }

        /// <summary>
        /// Reads the picture from the resource type.Namespace + "." + resource of the type's
        /// assembly.
        /// </summary>
        public static CableSchemaDescription GetSchema(Type type, string resource, string name, string description)
        {
            using (Stream stream = type.Assembly.GetManifestResourceStream(type.Namespace + "." + resource))
            using (MemoryStream picture = new MemoryStream())
            {
                stream.CopyTo(picture);
                return new CableSchemaDescription { Name = name, Description = description, Picture = picture.ToArray() };
            }
        }
    }
}
